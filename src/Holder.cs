/*
 * Lets the player drag a customer with the mouse and drop them onto a line. A press over an object
 * that has both Holdable and Person takes that person out of their line, clears their line state
 * and toggles the line markers. While the button stays down, the object follows the cursor and
 * tilts with its motion. On release the markers toggle back, and CheckBeforeDrop either places the
 * person in the line under the cursor or sends them away.
 */
using UnityEngine;

public class Holder : MonoBehaviour
{
    public Camera Cam;
    public float ZOrderToHold;

    /// <summary>
    /// True only between a press that grabbed a customer and the next release; it blocks a second
    /// grab while one is held.
    /// </summary>
    private bool holding;
    private Holdable CurrentHolding;
    private Person CurrentPerson;
    private Vector3 LastPosition;
    private Vector3 HoldPosition;
    public LayerMask DropLayerMask;

    private ShopManager ShopManager;

    // Start is called before the first frame update
    void Start()
    {
        holding = false;
        ShopManager = GameObject.Find("Manager").GetComponent<ShopManager>();
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetMouseButton(0) && !holding)
        {
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
            if(hit.collider != null)
            {
                CurrentHolding = hit.transform.gameObject.GetComponent<Holdable>();
                CurrentPerson = hit.transform.gameObject.GetComponent<Person>();
                if(CurrentHolding && CurrentPerson)
                {
                    // ToggleHolders flips every line's marker renderer, so this call and the one
                    // on release must stay paired.
                    ShopManager.ToggleHolders();
                    ShopManager.RemoveFromLine(CurrentPerson);

                    CurrentPerson.ClearAttributes();
                    CurrentPerson.SetBeingHold(true);
                    holding = true;
                }
            }
        } 
        
        if(Input.GetMouseButtonUp(0))
        {
            if(holding)
            {
                ShopManager.ToggleHolders();
                CheckBeforeDrop();
            }
            if(CurrentPerson)
            {
                CurrentPerson.ResetRotation();
                CurrentPerson.SetBeingHold(false);
            }
            holding = false;
        }

        if(holding)
        {
            // The previous frame's position is kept so that the difference gives the drag
            // direction, which drives the tilt.
            LastPosition = HoldPosition;
            HoldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            HoldPosition.z = ZOrderToHold;
            CurrentHolding.HoldTo(HoldPosition);
            CurrentHolding.UpdateRotation(LastPosition - HoldPosition);
        }

    }

    private void CheckBeforeDrop()
    {
        // Only colliders on DropLayerMask within distance 10 count. A drop over nothing leaves the
        // person with line -1 and no manager, and Person's periodic check later sends them out of
        // the store.
        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 10, DropLayerMask);
        if(hit.collider != null)
        {
            Debug.Log(hit.collider.name);
            LineManager lineManager = hit.transform.gameObject.GetComponent<LineManager>();
            if(lineManager)
            {
                // A full line sends the dropped person out of the store instead of queueing them.
                if(!lineManager.isLineFull())
                {
                    lineManager.OcuppyLinePlace(CurrentPerson);
                    CurrentPerson.SetCurrentLineManager(lineManager);
                    CurrentPerson.SetLine(lineManager.GetLineIndex());
                    CurrentPerson.MoveTo(lineManager.GetPlacePosition(CurrentPerson.GetPlace()));
                    CurrentPerson.SetIsLeaving(false);
                    Debug.Log("Released place: " + CurrentPerson.GetPlace());
                    Debug.Log("Released line: " + CurrentPerson.GetLine());
                } else {
                    CurrentPerson.LeaveStore();
                }
            } else {
                Debug.Log("Deu errado");
            }

        }
    }
}
