/*
 * Drives one customer from spawn to exit. Start copies the shared entry waypoints, gives the
 * person a random product whose workload becomes ServiceAmount, and starts walking. Update moves
 * toward TargetPosition and, on arrival, steps forward through the waypoints while selecting a
 * line, or backward while leaving. Past the last waypoint the person asks ShopManager for a line,
 * and that line calls DoService until the workload is spent, which pays and destroys the person.
 * Walking back past the first waypoint costs a life.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Person : MonoBehaviour
{
    public float Speed;

    public AudioClip cashingClip;
    public AudioClip angryClip;

    public bool IsMoving;
    public bool hasProduct;
    private bool IsBeingHold;
    public float baseValue;
    public GameObject holdingPivot;

    private Vector3 TargetPosition;
    /// <summary>
    /// While entering, CurrentWaypoint indexes the next waypoint to visit; while leaving, it
    /// indexes the current target.
    /// </summary>
    private Vector3[] PreviousWaypoints;
    private int NumWaypoints;
    public int CurrentWaypoint;

    // Flags
    public bool isSelectingLine;
    public bool isLeaving;

    public int CurrentPlace;
    public int CurrentLine;

    // Service
    public float ServiceAmount;

    // Helper Objects
    private ShopManager ShopManager;
    public LineManager CurrentLineManager;
    private GameManager gameManager;
    private Product productBeingHold;

    // Animations
    private Animator animator;

    public float checkingDelay;

    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();

        CurrentWaypoint = 0;
        isSelectingLine = true;
        isLeaving = false;

        ShopManager = GameObject.Find("Manager").GetComponent<ShopManager>();
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        GameObject[] PreviousWaypointsCoord = ShopManager.GetPreviousWaypointsObj();
        NumWaypoints = PreviousWaypointsCoord.Length;

        PreviousWaypoints = new Vector3[NumWaypoints];

        for(int i = 0; i < NumWaypoints ; i++)
        {
            PreviousWaypoints[i] = PreviousWaypointsCoord[i].transform.position;
        }

        ReceiveProduct(ShopManager.ReturnRandomProduct());
        MoveNext();
        StartCoroutine(CheckForMissingLine());
    }

    // Update is called once per frame
    void Update()
    {
        animator.SetBool("IsMoving", IsMoving);
        animator.SetBool("IsHolding", IsBeingHold);
        animator.SetBool("hasProduct", hasProduct);
        if(IsMoving)
        {
            float Step = Speed * Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position, TargetPosition, Step);
            // Arrival within 0.1 units ends the leg. The flags then choose the next leg; a person
            // standing in line has both flags false and stays put.
            if(Vector3.Distance(transform.position, TargetPosition) < 0.1f)
            {
                IsMoving = false;

                if(isSelectingLine)
                {
                    MoveNext();
                } else if (isLeaving) {
                    MoveBack();
                }
            }
        }
    }

    public void ClearAttributes()
    {
        TargetPosition = Vector3.zero;
        isSelectingLine = false;
        isLeaving = false;
        CurrentPlace = -1;
        CurrentLine = -1;
        IsMoving = false;
        CurrentLineManager = null;
    }


    public void SetIsMoving(bool newIsMoving)
    {
        IsMoving = newIsMoving;
    }

    private void MoveNext()
    {
        if(CurrentWaypoint >= NumWaypoints)
        {
            // RequestLine fills place, line and manager through out parameters, or sets them to -1
            // and null when every line is full.
            if(ShopManager.RequestLine(this, out CurrentPlace, out CurrentLine, out CurrentLineManager))
            {
                TargetPosition = CurrentLineManager.GetPlacePosition(CurrentPlace);
                MoveTo(TargetPosition);
            } else {
                isLeaving = true;
                // With 4 waypoints, the person stands at index 3 with CurrentWaypoint 4. This
                // makes it 3, and MoveBack's own decrement then sends them to index 2.
                CurrentWaypoint--;
                MoveBack();
            }
            isSelectingLine = false;
        } else {
            MoveTo(PreviousWaypoints[CurrentWaypoint]);
            CurrentWaypoint++;
        }
    }

    private void MoveBack()
    {
        CurrentWaypoint--;
        if(CurrentWaypoint < 0)
        {
            // Below index 0 the person has walked out. They are destroyed and reported through
            // ClientLeft, which costs a life.
            Destroy(gameObject);
            ShopManager.ClientLeft();
        } else {
            MoveTo(PreviousWaypoints[CurrentWaypoint]);
        }        
    }

    public void MoveTo(Vector3 position)
    {
        TargetPosition = position;
        position -= transform.position;
        IsMoving = true;
    }

    public void SetPlace(int newPlace)
    {
        CurrentPlace = newPlace;
    }

    public void SetCurrentLineManager(LineManager lineManager)
    {
        CurrentLineManager = lineManager;
    }

    public void SetIsLeaving(bool newIsLeaving)
    {
        isLeaving = newIsLeaving;
    }

    public void SetBeingHold(bool newIsBeingHold)
    {
        IsBeingHold = newIsBeingHold;
    }
    

    public void ResetRotation()
    {
        transform.eulerAngles = new Vector3(0,180,0);
    }


    // GETTERS
    public int GetPlace()
    {
        return CurrentPlace;
    }

    public int GetLine()
    {
        return CurrentLine;
    }

    public void SetLine(int newLine)
    {
        CurrentLine = newLine;
    }

    // Services Flags
    public void SetServiceAmount(float newServiceAmount)
    {
        ServiceAmount = newServiceAmount;
    }

    public void ReceiveProduct(Product product)
    {
        if(product)
        {
            // The copy spawns at the pivot and is parented to the person so it moves with them. A
            // null product leaves hasProduct false and ServiceAmount at its inspector value.
            GameObject createdProduct = Instantiate(product.gameObject, holdingPivot.transform.position, Quaternion.identity);
            ServiceAmount = product.GetWorkload();
            createdProduct.transform.parent = gameObject.transform;
            hasProduct = true;
            productBeingHold = product;
        }
    }

    public bool CanDoService()
    {
        return !IsMoving && !isSelectingLine && !isLeaving;
    }

    public void DoService(float Amount)
    {
        ServiceAmount -= Amount;
        // Strictly below zero, so a workload of 10 served 5 per tick completes on the third tick
        // (5, 0, -5).
        if(ServiceAmount < 0 )
        {
            CompleteService();
        }
    }

    private void CompleteService()
    {
        // The person leaves the front of the line first, shifting the rest forward, before payment
        // and destruction.
        CurrentLineManager.DeocuppyLinePlace();

        SoundManager.instance.PlaySingle(cashingClip, 0.9f);
        if(productBeingHold)
        {
            gameManager.AddMoney(productBeingHold.GetMoney());
        } else {
            gameManager.AddMoney(baseValue);
        }
        Destroy(gameObject);
    }

    private IEnumerator CheckForMissingLine()
    {
        while(true)
        {
            // Every checkingDelay seconds, a person with no line who is not entering, leaving or
            // being dragged is sent away.
            if(CurrentLine == -1 || CurrentPlace == -1 || CurrentLineManager == null)
            {
                if(!isLeaving && !isSelectingLine && !IsBeingHold)
                {
                    LeaveStore();
                }
            }
            yield return new WaitForSeconds(checkingDelay);
        }
    }

    public void LeaveStore()
    {
        SoundManager.instance.PlaySingle(angryClip, 1.3f);
        isLeaving = true;
        IsMoving = true;
        // MoveBack decrements first, so the walk out starts toward PreviousWaypoints[2].
        CurrentWaypoint = 3;
        MoveBack();
    }
}
