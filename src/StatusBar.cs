using UnityEngine;
using UnityEngine.UI;

public class StatusBar : MonoBehaviour
{
    private LevelInfo levelInfo;
    private Text text;

    // Start is called before the first frame update
    void Start()
    {
        levelInfo = LevelInfo.Instance;
        text = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        // Rebuilt every frame, so floor changes show without any notification but allocate a new
        // string each frame.
        text.text = "Floor: " + levelInfo.getFloor();
    }
}
