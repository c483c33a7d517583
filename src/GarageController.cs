/*
 * Drives the garage carousel: a drag moves currPos, which snaps to the nearest car when released,
 * and the slider eases toward it each frame. When the centered car changes, the stats panel and
 * buy button show whether it is selected, owned or for sale. Ownership lives in a PlayerPrefs
 * string with one character per car, and the selected index in "currCar"; buying spends
 * GameManager coins, and selecting updates the player's car data.
 */
using UnityEngine;
using UnityEngine.UI;

public class GarageController : MonoBehaviour
{
    public int currCar = 0;
    [Space]
    public DynamicShadowProjector.DrawTargetObject shadow;
    public Text buyButtonText, carCostText;
    public StatsController stats;
    public CarType currData;

    public GameObject meshPrefab;
    public Transform slider;
    [Space]
    public float offset;
    public CarType[] cars;
    [Header("Sliding")]
    public float slidingSpeed;
    public float lerpSpeed;

    [Space]
    public float currPos;
    float memCurrent, firstMouseX, currMouseX, currSlide;
    bool isTouching;

    /// <summary>
    /// One character per car index; 'y' marks an owned car.
    /// </summary>
    string purchaseData;
    int memRoundedPos, roundedPos;
    public static GarageController main;
    private void Awake()
    {
        main = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        loadPurchaseData();
        loadCurrCar();
        spawnCars();
    }
    void loadCurrCar()
    {
        currCar = 0;
        if (PlayerPrefs.HasKey("currCar"))
        {
            currCar = PlayerPrefs.GetInt("currCar");
        }
        else
        {
            PlayerPrefs.SetInt("currCar", 0);
        }
        currData = cars[currCar];
    }
    void loadPurchaseData()
    {
        

        if (PlayerPrefs.HasKey("purchaseData"))
        {
            purchaseData = PlayerPrefs.GetString("purchaseData");
        }
        else
        {
            // First run: only car 0 is owned.
            PlayerPrefs.SetString("purchaseData", "ynnnnnnnnnnnnnnnnnnnnnnnnnn");
            purchaseData = "ynnnnnnnnnnnnnnnnnnnnnnnnnn";
        }
    }
    /// <summary>
    /// True when the character at id is 'y'.
    /// </summary>
    public bool isPurchased(int id)
    {
        for (int i = 0; i < id + 1; i++)
        {
            if (purchaseData[id] == 'y')
            {
                return true;
            }
        }
        return false;
    }
    public void purchase(int id)
    {
        // Replaces one character: id 2 in "ynnn" gives "yn" + "y" + "n" = "ynyn".
        purchaseData = purchaseData.Substring(0, id) + "y" + purchaseData.Substring(id + 1, purchaseData.Length - id - 1);
        PlayerPrefs.SetString("purchaseData", purchaseData);
    }
    // Update is called once per frame
    void Update()
    {
        if (isTouching)
        {
            currMouseX = Input.mousePosition.x;
            // Drag distance in pixels over slidingSpeed; with slidingSpeed 100, a 200 px drag
            // right moves currPos up by 2.
            currPos = memCurrent + (currMouseX - firstMouseX) / slidingSpeed;
        }
        // Car i sits at currPos -offset * i, so the range runs from -(cars.Length - 1) * offset to
        // 0.
        currPos = Mathf.Clamp(currPos, (cars.Length - 1) * -offset, 0);

        // Index of the nearest car: offset 2 and currPos -3.2 give Round(-1.6) = -2, so car 2.
        roundedPos = Mathf.Abs((int)Mathf.Round(currPos / offset));

        if (!isTouching)
        {
            currPos = -roundedPos * offset;
        }

        // UI and sound update only when the index changes, not every frame.
        if (roundedPos != memRoundedPos)
        {
            currData = cars[roundedPos];
            stats.data = currData;
            AudioManager.main.Play("garageNext");
            if (currCar == roundedPos)
            {
                buyButtonText.text = "selected";
                carCostText.transform.parent.gameObject.SetActive(false);
            }
            else if (isPurchased(roundedPos))
            {
                buyButtonText.text = "select";
                carCostText.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                buyButtonText.text = "buy";
                carCostText.transform.parent.gameObject.SetActive(true);
                carCostText.text = currData.cost.ToString();
            }
        }

        // A fixed Lerp factor per frame, so easing speed depends on frame rate; the slider moves
        // to -currPos to bring car i near x = 0.
        slider.position = new Vector3(Mathf.Lerp(slider.position.x, -currPos, lerpSpeed), 0, 0);
        memRoundedPos = roundedPos;
    }
    /// <summary>
    /// Pressing on the selected car does nothing; an owned car becomes selected and saved, and an
    /// unowned one is bought only if totalCoins covers its cost, becoming owned but not selected.
    /// </summary>
    public void buyButtonPressed()
    {
        if (currCar == roundedPos)
        {
            return;
        }
        if (isPurchased(roundedPos))
        {
            AudioManager.main.Play("select");
            currCar = roundedPos;
            currData = cars[roundedPos];
            GameManager.main.updatePlayerData();
            PlayerPrefs.SetInt("currCar", currCar);
            buyButtonText.text = "selected";
            carCostText.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            if (GameManager.main.totalCoins < currData.cost)
            {
                return;
            }
            AudioManager.main.Play("purchase");
            purchase(roundedPos);
            GameManager.main.totalCoins -= currData.cost;
            GameManager.main.saveCoins();
            buyButtonText.text = "select";
            carCostText.transform.parent.gameObject.SetActive(false);
        }
    }

    public void onPressed()
    {
        isTouching = true;
        firstMouseX = Input.mousePosition.x;
        memCurrent = currPos;
    }
    public void onReleased()
    {
        isTouching = false;
    }
    public void spawnCars()
    {
        slider.position = Vector3.zero;
        for (int i = 0; i < cars.Length; i++)
        {
            Vector3 pos = new Vector3(-offset * i + 0.1f, 0, 0);
            var clone = Instantiate(meshPrefab, pos, Quaternion.identity, slider);
            clone.GetComponent<MeshFilter>().mesh = cars[i].mesh;
        }
        // Starts the carousel on the selected car, where Update moves it (to -currPos).
        slider.position = new Vector3(offset * currCar, 0, 0);
        currPos = -offset * currCar;

    }



}
