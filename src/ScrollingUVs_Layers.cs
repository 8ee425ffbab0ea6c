/*
 * Scrolls a texture's UV offset by uvAnimationRate per second. It writes to the shared material,
 * so every renderer using it scrolls together, and the offset keeps accumulating while the
 * renderer is disabled.
 */
using UnityEngine;

public class ScrollingUVs_Layers : MonoBehaviour
{
    public Vector2 uvAnimationRate = new Vector2(1, 0);
    Vector2 uvOffset = Vector2.zero;
    public string textureName = "_MainTex";

    private void LateUpdate()
    {
        uvOffset += uvAnimationRate * Time.deltaTime;
        if (GetComponent<Renderer>().enabled)
        {
            GetComponent<Renderer>().sharedMaterial.SetTextureOffset(textureName, uvOffset);
        }
    }
}
