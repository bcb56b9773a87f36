/*
 * Holds a product's sprite, workload and price. On Start it shifts itself by offset plus a random
 * extra up to offset_random, and sets its rotation the same way, so each carried copy sits a
 * little differently.
 */
using UnityEngine;

public class Product : MonoBehaviour
{
    public Sprite sprite;
    public float workload;
    public float money;
    public Vector3 offset;
    public Vector3 offset_random;
    public Vector3 rotation;
    public Vector3 rotation_random;
    public int probability;

    SpriteRenderer spriteRenderer;

    // Start is called before the first frame update
    void Start()
    {
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;
        // A zero component in offset_random or rotation_random adds no randomness on that axis.
        transform.localPosition += new Vector3(
            offset.x + Random.Range(0, offset_random.x),
            offset.y + Random.Range(0, offset_random.y),
            offset.z + Random.Range(0, offset_random.z)
        );
        transform.eulerAngles = new Vector3(
            rotation.x + Random.Range(0, rotation_random.x),
            rotation.y + Random.Range(0, rotation_random.y),
            rotation.z + Random.Range(0, rotation_random.z)
        );
    }

    public float GetWorkload()
    {
        return workload;
    }

    public float GetMoney()
    {
        return money;
    }
}
