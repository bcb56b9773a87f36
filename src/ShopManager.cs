/*
 * Coordinates the store. Start caches each line's LineManager, starts the spawn loop and toggles
 * the line markers once. Person and Holder call in to get a free line, leave a line, flip the
 * markers or report an unhappy exit. Products come from productHandler, and unhappy exits pass on
 * to GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns customers at a period that shrinks down to MinSpawnPeriod, hands out random free lines,
/// and shows or hides the line drop markers.
/// </summary>
public class ShopManager : MonoBehaviour
{

    // Entering Objects
    public GameObject ShopEnteringObject;
    private Vector3 ShopEnteringPosition;
    public Quaternion ShopEnteringRotation;

    // Timing
    public float SpawnPeriod;
    public float SpawnPeriodDecrement;
    public float MinSpawnPeriod = 0.5f;

    // Customer
    public GameObject CustomerPrefab;

    // Lines
    public GameObject[] Lines;
    private LineManager[] LinesManager;
    private int NumLines;

    // Previous Waypoints
    public GameObject[] PreviousWaypointsObj;

    private int place;

    // Helper Objects
    private GameManager gameManager;

    // Products 
    public ProductHandler productHandler;


    // Start is called before the first frame update
    void Start()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        NumLines = Lines.Length;
        // Spawned customers use the prefab's rotation, which overwrites the public
        // ShopEnteringRotation.
        ShopEnteringRotation = CustomerPrefab.transform.rotation;
        ShopEnteringPosition = ShopEnteringObject.transform.position;
        LinesManager = new LineManager[NumLines];
        for(int i = 0; i < NumLines ; i++)
        {
            LinesManager[i] = Lines[i].GetComponent<LineManager>();
        }

        StartCoroutine(StartSpawning());
        // Holder flips the markers again on every grab and release, so this first flip sets the
        // state they have while nothing is held.
        ToggleHolders();
    }

    /// <summary>
    /// Runs each physics step, so spawning speeds up with the fixed timestep until the period
    /// reaches MinSpawnPeriod.
    /// </summary>
    public void FixedUpdate()
    {
        // With a period of 3 and a decrement of 0.001 at a 0.02 s fixed step, the period falls by
        // 0.05 per second and reaches 0.5 after about 50 seconds.
        if(SpawnPeriod - SpawnPeriodDecrement >= MinSpawnPeriod)
        {
            SpawnPeriod -= SpawnPeriodDecrement;
        }
    }

    public GameObject[] GetPreviousWaypointsObj()
    {
        return PreviousWaypointsObj;
    }

    public bool RequestLine(Person PersonRef, out int place, out int line, out LineManager lineManager)
    {
        bool isFull = true;
        int index = 0;
        
        // This scan first checks that some line has room, so the random loop below has a free line
        // to find.
        while(isFull && index < NumLines)
        {
            if(!LinesManager[index].isLineFull())
            {
                isFull = false;
            } else {
                index++;
            }
        }

        if(!isFull)
        {
            // Lines are drawn uniformly at random until a non-full one turns up, spreading
            // customers across lines.
            while(true)
            {
                int randomIndex = Random.Range(0, NumLines);
                if(!LinesManager[randomIndex].isLineFull())
                {
                    place = LinesManager[randomIndex].OcuppyLinePlace(PersonRef);
                    line = randomIndex;
                    lineManager = LinesManager[randomIndex];
                    return true;
                }
            }
        }
        // Out parameters must be set on every path; -1 and null are the no-line values that Person
        // watches for.
        place = -1;
        line = -1;
        lineManager = null;
        return false;
    }


    private IEnumerator StartSpawning()
    {
        // The first customer appears one second after Start. Each later wait reads SpawnPeriod
        // again, so the shrinking period takes effect.
        yield return new WaitForSeconds(1);
        while(true)
        {
            Instantiate(CustomerPrefab, ShopEnteringPosition, ShopEnteringRotation);

            yield return new WaitForSeconds(SpawnPeriod);
        }
    }

    public void RemoveFromLine(Person person)
    {
        if(person.GetLine() != -1 || person.GetPlace() != -1)
        {
            LinesManager[person.GetLine()].RemovePersonAt(person.GetPlace());
        }
    }

    public void ToggleHolders()
    {
        foreach(LineManager man in LinesManager)
        {
            man.ToggleHolder();
        }
    }

    public void ClientLeft()
    {
        gameManager.ReportUnhappyCustomer();
    }

    public Product ReturnRandomProduct()
    {
        return productHandler.GetRandomProduct();
    }
}
