using UnityEngine;

public class TestHandFollow : MonoBehaviour
{
    public GameObject toFollow;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Copies rotation only; position stays independent.
        transform.rotation = toFollow.transform.rotation;
    }
}
