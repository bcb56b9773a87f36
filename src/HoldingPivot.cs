using UnityEngine;

/// <summary>
/// Holds a Product reference with no behavior of its own.
/// </summary>
public class HoldingPivot : MonoBehaviour
{

    public Product product;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
