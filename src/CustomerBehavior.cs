using UnityEngine;

/// <summary>
/// Empty component with no behavior of its own; attaching it adds nothing.
/// </summary>
public class CustomerBehavior : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
