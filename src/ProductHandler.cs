/*
 * Picks a product by trying each entry in order. An entry is accepted when its probability beats a
 * fresh roll of 0 to 99; null is returned if none passes.
 */
using UnityEngine;

public class ProductHandler : MonoBehaviour
{
    public Product[] possibleProducts;

    public Product GetRandomProduct()
    {
        for(int i = 0; i < possibleProducts.Length; i++)
        {
            int randomValue = Random.Range(0,100);
            // An entry with probability 100 or more always wins and shadows every entry after it.
            if(possibleProducts[i].probability > randomValue)
            {
                return possibleProducts[i];
            }
        }
        return null;
    }
}
