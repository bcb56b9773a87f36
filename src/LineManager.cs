/*
 * Manages one checkout queue. Each person's list index equals their place, and each place has a
 * waypoint stepping left from this object. A coroutine serves the front person every ServicePeriod
 * seconds. People join at the back, and removing one shifts everyone behind them forward by one
 * waypoint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LineManager : MonoBehaviour
{
    public float lineOffset;
    public int maxLineSize;
    public float ServicePeriod;
    public float ServiceValue;
    public SpriteRenderer holderRenderer;
    public int lineIndex;
    private Vector3[] waypoints;
    public List<Person> CurrentPersons;

    private IEnumerator ServiceCoroutine;

    void Awake()
    {
        CurrentPersons = new List<Person>();
    }

    // Start is called before the first frame update
    void Start()
    {
        waypoints = new Vector3[maxLineSize];
        for(int i = 0; i < maxLineSize ; i++)
        {
            // Place i sits i * lineOffset to the left of the front; with lineOffset 1.5, place 2
            // is 3 units left.
            waypoints[i] = new Vector3(transform.position.x - (i * lineOffset), transform.position.y, transform.position.z);
        }
        ServiceCoroutine = StartService();
        StartCoroutine(ServiceCoroutine);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public bool isLineFull()
    {
        if(CurrentPersons.Count >= maxLineSize)
        {
            return true;
        }
        return false;
    }

    public Vector3 GetPlacePosition(int place)
    {
        return waypoints[place];
    }

    public int GetLineIndex()
    {
        return lineIndex;
    }

    public int OcuppyLinePlace(Person PersonRef)
    {
        CurrentPersons.Add(PersonRef);
        // The place is the new list index. It stays within the waypoints only when callers check
        // isLineFull first.
        PersonRef.SetPlace(CurrentPersons.Count - 1);

        return CurrentPersons.Count - 1;
    }

    public void DeocuppyLinePlace()
    {
        CurrentPersons.RemoveAt(0);
        Debug.Log("Line index: " + lineIndex);
        ShiftLine();
    }

    private IEnumerator StartService()
    {
        while(true)
        {
            if(CurrentPersons.Count >= 1)
            {
                // The front person is served only while standing still in line, so a customer
                // still walking to place 0 waits.
                if(CurrentPersons[0].CanDoService())
                {
                    CurrentPersons[0].DoService(ServiceValue);
                }
            }
            yield return new WaitForSeconds(ServicePeriod);
        }
    }

    public void RemovePersonAt(int index)
    {
        CurrentPersons.RemoveAt(index);
        ShiftLine(index);
    }

    private void ShiftLine(int index)
    {
        for(int i = index; i < CurrentPersons.Count ; i++)
        {
            Person person = CurrentPersons[i];
            // Each later person drops one place; for example, places 2 and 3 become 1 and 2 after
            // index 1 is removed.
            int currentPlace = person.GetPlace() - 1;
            person.MoveTo(waypoints[currentPlace]);
            person.SetPlace(currentPlace);
        }      
    }

    private void ShiftLine()
    {
        foreach(Person person in CurrentPersons)
        {
            int currentPlace = person.GetPlace() - 1;
            person.MoveTo(waypoints[currentPlace]);
            person.SetPlace(currentPlace);
        }    
    }

    public void ToggleHolder()
    {
        holderRenderer.enabled = !holderRenderer.enabled;
    }
}
