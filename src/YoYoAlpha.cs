using UnityEngine;
using UnityEngine.UI;

public class YoYoAlpha : MonoBehaviour
{
    [SerializeField]
    float changeSpeed = 0.5f;
    RawImage img;
    // Start is called before the first frame update
    void Start()
    {
        img = GetComponent<RawImage>();
    }

    // Update is called once per frame
    void Update()
    {
        // Alpha goes 0 to 1 and back; at 0.5, one cycle lasts 4 seconds.
        float alpha = Mathf.PingPong(Time.time * changeSpeed, 1);
        Color color = img.color;
        color.a = alpha;
        // Color is a struct, so the edited copy must be reassigned.
        img.color = color;
    }
}
