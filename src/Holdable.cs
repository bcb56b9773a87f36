using UnityEngine;

/// <summary>
/// Positions a dragged object above the pointer and tilts it by drag speed.
/// </summary>
public class Holdable : MonoBehaviour
{
    public float HoldingHeight;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void HoldTo(Vector3 position)
    {
        transform.position = new Vector3(position.x , position.y + HoldingHeight, position.z);
    }

    /// <summary>
    /// The tilt is 20 degrees per unit of movement this frame; for example, a 0.5 move gives 10
    /// degrees. The sign follows the horizontal direction.
    /// </summary>
    public void UpdateRotation(Vector3 IndicationVector)
    {
        if(IndicationVector.x < 0)
        {
            transform.eulerAngles = new Vector3(0,180,-IndicationVector.magnitude*20);
        } else {
            transform.eulerAngles = new Vector3(0,180,+IndicationVector.magnitude*20);
        }
    }
}
