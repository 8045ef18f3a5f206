/*
 * Rebuilds a row of heart icons as UI children whenever the player's health or maximum health
 * reported by LevelInfo changes. Health is counted in halves, so each heart stands for two points.
 * Above a maximum of 20 it shows one full heart plus an "x" count of current health divided by
 * two. Otherwise it shows one heart per two points of maximum, each set to full, half or empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour {
    private LevelInfo levelInfo;

    private int currHealth;
    private int maxHealth;

    [SerializeField] public Sprite fullHeart;
    [SerializeField] public Sprite halfHeart;
    [SerializeField] public Sprite emptyHeart;

    public GameObject[] hearts;

    // Start is called before the first frame update
    void Start(){
        levelInfo = LevelInfo.Instance;
        currHealth = levelInfo.getPlayerHealth();
        maxHealth = levelInfo.getMaxPlayerHealth();
        
        // The array starts empty so that the first updateHealth has nothing to destroy.
        hearts = new GameObject[0];

        updateHealth();
    }

    // Update is called once per frame
    void Update()
    {
        if(currHealth != levelInfo.getPlayerHealth() || maxHealth != levelInfo.getMaxPlayerHealth()){
            currHealth = levelInfo.getPlayerHealth();
            maxHealth = levelInfo.getMaxPlayerHealth();
            updateHealth();
        }
    }

    private void updateHealth(){
        Debug.Log(currHealth);
        // The previous icons are destroyed before new ones are made, so old and new never pile up
        // under this transform.
        foreach(GameObject obj in hearts){
            Destroy(obj);
        }
        if(maxHealth > 20){
            hearts = new GameObject[2];
            hearts[0] = new GameObject("Heart", typeof(Image));
            hearts[0].transform.SetParent(transform);
            hearts[0].transform.localPosition = Vector3.zero;
            hearts[0].transform.localScale = new Vector3(1, 1, 1);
            hearts[0].GetComponent<RectTransform>().sizeDelta = new Vector2(48, 48);
            hearts[0].GetComponent<Image>().sprite = fullHeart;

            hearts[1] = new GameObject("NumHearts", typeof(Text));
            hearts[1].transform.SetParent(transform);
            hearts[1].transform.localPosition = Vector3.zero;
            hearts[1].transform.localScale = new Vector3(1, 1, 1);
            hearts[1].GetComponent<RectTransform>().anchoredPosition = new Vector2(68, 0);
            Text heartText = hearts[1].GetComponent<Text>();
            // This is float division, so an odd value shows a fraction: 25 gives "x12.5".
            heartText.text = "x" + (currHealth / 2f);
            heartText.fontSize = 18;
            heartText.fontStyle = FontStyle.Bold;
            heartText.alignment = TextAnchor.MiddleLeft;
            heartText.font = levelInfo.getFont();
        }else{
            // Integer division drops an odd final point: a maximum of 7 gives 3 hearts.
            hearts = new GameObject[maxHealth / 2];
            for(int i = 0; i < hearts.Length; i++){
                hearts[i] = new GameObject("Heart", typeof(Image));
                hearts[i].transform.SetParent(transform);
                hearts[i].transform.localPosition = Vector3.zero;
                hearts[i].transform.localScale = new Vector3(1, 1, 1);
                hearts[i].GetComponent<RectTransform>().sizeDelta = new Vector2(48, 48);
                // The hearts are 48 units wide but placed 44 apart, so neighbours overlap
                // slightly.
                hearts[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(i * 44, 0);
                // Heart i covers points 2i+1 and 2i+2. With currHealth 5, hearts 0 and 1 are full,
                // heart 2 is half (5 equals 5), and heart 3 is empty (8 is more than 5).
                if((2 * (i+1)) - 1== currHealth) {
                    hearts[i].GetComponent<Image>().sprite = halfHeart;
                }else if((2 *(i+1)) > currHealth){
                    hearts[i].GetComponent<Image>().sprite = emptyHeart;
                }else{
                    hearts[i].GetComponent<Image>().sprite = fullHeart;
                }
            }
        }
    }
}
