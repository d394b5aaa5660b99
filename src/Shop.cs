using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Shop : MonoBehaviour {

	public int startCarCost = 100; //Starting car cost

	public Material carMat;
	public Text priceText;
	public Text moneyText;
	public AudioSource buySound;
	public AudioSource buttonSound;
	public Image buttonBuyImg;
	public GameObject goKey;

	private Color buyColor, buttonBuyColor; //Colors for buttons
	public Color buttonCarKeyColor;
	private int curCarCost;
	private int curMoneyCount;

	private Vector3 startPos;
	private float camSpeed;

	private Vector3 curCarPos;

	private int moneyScore;
	private int carCount;
	public GameObject[] cars; //Our car prefabs array
	private int[] carIsBought; //1 for each owned car

	private float engineStartTimer;
	private int selectedCarNum;

	private CanvasScaler canvSc;

	/// <summary>
	/// Original button and price colours are read before anything recolours them, then the button
	/// starts dimmed.
	/// </summary>
	void Awake(){
		carCount = cars.Length; //Getting cars array length
		buttonBuyColor = buttonBuyImg.color; //Getting color of our button
		buttonBuyImg.color = new Color(0.23f, 0.23f, 0.23f); //DarkColor
		buyColor = priceText.color; //Getting color for buying cost
		//Getting CavnasScaler component
		canvSc = GameObject.FindGameObjectWithTag("Score").GetComponent<CanvasScaler>();
	}

	void Start () {
		//Getting our money
		moneyScore = PlayerPrefs.GetInt("MoneyScore");
		moneyText.text = "$ " + moneyScore.ToString();
	
		//Bought car always will be first, others will gets their data throw PlayerPrefs.
		carIsBought = new int[carCount];
		// Car 0 is always owned. Any positive saved value counts as bought, and a missing key
		// reads as 0.
		carIsBought [0] = 1; 
		for (int i = 1; i < carCount; i++) {
			int curSaveData = PlayerPrefs.GetInt("IsCarBuyedInd" + i);
			carIsBought[i] = curSaveData;
			if(curSaveData > 0){
				cars[i].GetComponent<Renderer>().material = carMat;
				cars[i].tag = "Player";
			}
		}
		
		//Getting current player's car
		selectedCarNum = PlayerPrefs.GetInt("CurPlayerCarNum");
		// An unset key gives 0, which is the car that is always owned.
		cars [selectedCarNum].GetComponent<CarShopFX>().StartCoroutine("CarFocusFX");
		// Cars are spaced 12 units apart on z, so index 3 puts the camera at z 36.
		curCarPos = new Vector3(0, 0, selectedCarNum * 12); //Translate that camera to our car
		Camera.main.transform.position = curCarPos;
		SetCostOnButton();

		CheckForTallDevice();
	}

	void LateUpdate () {

		//Checking for swiping
		if(Input.GetMouseButtonUp(0)){
			Vector3 camPos = Camera.main.transform.position;
			float difPos = camPos.z - curCarPos.z;
			// A release more than 0.15 past the current car moves one car forward or back. This
			// never steps past the last car at (carCount - 1) * 12 or before car 0.
			if(difPos > 0.15f && curCarPos.z < (carCount - 1) * 12){
				curCarPos.z += 12;
				SetCostOnButton();
			}
			else if(difPos < -0.15f && curCarPos.z >= 12){
				curCarPos.z -= 12;
				SetCostOnButton();
			}
		}
		
		//Default Click
		if(Input.GetMouseButtonDown(0)){
			// The press position is kept in world space so dragging is measured from it.
			startPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}

		//Moving Camera with the help of the finger
		if(Input.GetMouseButton(0)){
			Vector3 difPos = Camera.main.ScreenToWorldPoint(Input.mousePosition) - Camera.main.transform.position - startPos;
			Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, -difPos.z);
		}
		else {
			//If finger is up - Camera gets current car's position
			Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, curCarPos, Time.deltaTime * 15);
		}

		//Camera blocking
		Camera.main.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y,
		                                              Mathf.Clamp(Camera.main.transform.position.z, -5, ((carCount - 1) * 12) + 5));
	}

	//If our player wishes to buy new car
	public void Buy(){
		// A cost of 0 marks an owned car, so owned cars never enter the purchase branch.
		if(curCarCost > 0 && curCarCost <= moneyScore){ //Checking - does player has enought money to buy this car
			buySound.Play(); //Playing sound
			moneyScore -= curCarCost; //Outgoings
			moneyText.text = "$ " + moneyScore.ToString(); //Text refreshing
			PlayerPrefs.SetInt("MoneyScore", moneyScore); //Saving actual money count
			// The index comes from the target position, not the camera's current spot. For
			// example, z 24 gives car 2.
			int carInd = (int)(curCarPos.z / 12.0f); //Getting car ID
			carIsBought[carInd] = 1; //Local saving
			PlayerPrefs.SetInt("IsCarBuyedInd" + carInd, 1); //Assign the car as bought 
			// The old car's effect is stopped before selectedCarNum is replaced.
			cars[selectedCarNum].GetComponent<CarShopFX>().CarEndFX();
			selectedCarNum = carInd;
			PlayerPrefs.SetInt("CurPlayerCarNum", carInd);
			cars[carInd].GetComponent<Renderer>().material = carMat;
			cars[carInd].GetComponent<CarShopFX>().StartCoroutine("CarFocusFX");
			SetCostOnButton(); //The bought car now shows as owned
		}
		else if(curCarCost == 0){ //If car was selected - allow to choose it
			int carInd = (int)(curCarPos.z / 12.0f);
			if(selectedCarNum != carInd){
				PlayerPrefs.SetInt("CurPlayerCarNum", carInd);
				cars[selectedCarNum].GetComponent<CarShopFX>().CarEndFX();
				selectedCarNum = carInd;
				buttonBuyImg.color = buttonCarKeyColor;
				cars[carInd].GetComponent<CarShopFX>().StartCoroutine("CarFocusFX"); //Start engine FX
			}
		}
		buttonSound.Play();
	}

	//Getting current car cost and assign it to the button
	private void SetCostOnButton(){
		int curInd = (int)(curCarPos.z / 12.0f);

		int curCost = 0;
		if(carIsBought[curInd] == 0){
			priceText.gameObject.SetActive(true);
			goKey.SetActive(false);
			// Car 0 costs 100, car 1 costs 150, car 2 costs 300 and car 3 costs 550.
			curCost = curInd * 50 * curInd + 100; //Quadratic progressiona of car prices
			curCarCost = curCost;
			priceText.text = "$ " + curCost.ToString();
			if(moneyScore >= curCost){
				priceText.color = buyColor;
				buttonBuyImg.color = buttonBuyColor;
			}
			else {
				priceText.color = Color.red;
				buttonBuyImg.color = new Color(0.23f, 0.23f, 0.23f);
			}
			priceText.GetComponent<Animation>().Play(); //Animation for costs
		}
		else {
			// Zero tells Buy that this car is owned and can only be selected.
			curCarCost = 0;
			priceText.gameObject.SetActive(false);
			goKey.SetActive(true);
			if(selectedCarNum != curInd){ //Setting color of the button
				buttonBuyImg.color = new Color(0.23f, 0.23f, 0.23f);
			}
			else {
				buttonBuyImg.color = buttonCarKeyColor;
			}
			priceText.color = buyColor;
		}
	}

	//Button for back to the latest loaded level
	public void BackToLevel(){
		buttonSound.Play();
		// If LastLevel was never saved, this loads scene index 0.
		SceneManager.LoadScene(PlayerPrefs.GetInt("LastLevel"));
	}

	void CheckForTallDevice(){
		float camRatio = (float)Screen.height /  Screen.width;
		if(camRatio > 1.9f){
			// Applies when height over width is above 1.9; for example, 2340 x 1080 gives 2.17.
			canvSc.matchWidthOrHeight = 0.0f; //Background gets fitted to the width on tall screens
			Camera.main.orthographicSize = 5;
			RectTransform bestCan = GameObject.FindGameObjectWithTag("BestScore").GetComponent<RectTransform>();
			bestCan.anchoredPosition = new Vector2(bestCan.anchoredPosition.x, -62);
		}
	}
}
