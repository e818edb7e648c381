/*
 * Drives one thrown basketball. The ball's strength comes from a vertical mouse swipe measured as
 * a percentage of screen height. It launches on release, or automatically after about 1.3 seconds
 * of holding. Swipes near the scoring band are moved into it, by a margin set per scene. Trigger
 * volumes col1 and col2 detect a made basket and report points to GameController. Hitting the
 * ground destroys the ball and, for most ball types, spawns a new one.
 */
using UnityEngine;

public class BallScript : MonoBehaviour
{
    //Sound related variables
    public GameObject dribblingClip, swishClip, hitRimClip, throwSound;

    //Score related variables
    public int gameMode = 1;
    /// <summary>
    /// Spawn positions 3, 4 and 5 raise forceFactor to 1.35 in Start, giving a stronger throw for
    /// the same swipe.
    /// </summary>
    public int spawnDot;

    public Texture[] ballTextures;

    public float posDiffSet;
    float forceThreshold = 13.0f,
        forceMultiplier = 150.0f;
    private float delta, basketHelperVal;
    private float minBasketVal, maxBasketVal;
    private float forceTimeCounter;
    private float posDiff,
        posDiffx;
    private float forceFactor = 1.0f;

    private int appliedTexture;
    private int ballVal = -1,
        ballStatus;

    bool isForce,
        isForceApplied;
    bool isMouseDown;
    bool isCol1, isCol2, isCollisionDetected,
        isCollideWithMesh;
    bool isFire,
        isBasket;

    Vector3 spawnPos,
        firstPosition, lastPosition;

    private GameUI gameUI;
    private Camera canvasCam, mainCam;
    private GameObject trailObj, shadowBall;
    private Rigidbody ballRB;
    private GameController controller;
    private CameraController camController;
    private AudioSource ballAudio;
    private Animator shadowAC;

    private AllData dataObj;

    // Use this for initialization
    void Start()
    {
        ballAudio = GetComponent<AudioSource>();
        ballRB = GetComponent<Rigidbody>();
        mainCam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        canvasCam = GameObject.FindGameObjectWithTag("CanvasCam").GetComponent<Camera>();
        trailObj = GameObject.FindGameObjectWithTag("Trail");
        shadowBall = GameObject.FindGameObjectWithTag("BallShadow");
        shadowBall.transform.position = new Vector3(transform.position.x, 1.8f, transform.position.z);
        shadowAC = shadowBall.GetComponent<Animator>();
        gameUI = mainCam.GetComponent<GameUI>();
        camController = mainCam.GetComponent<CameraController>();
        controller = mainCam.GetComponent<GameController>();
        gameUI.resetBasketBar();

        if (Application.loadedLevel == 1)//single mode
        {
            dataObj = GameObject.FindGameObjectWithTag("AllData").GetComponent<AllData>();

            appliedTexture = dataObj.getBallVal();
            basketHelperVal = dataObj.getBallHelper();
        }
        else if (Application.loadedLevel == 2)
        {
            dataObj = GameObject.FindGameObjectWithTag("AllData").GetComponent<AllData>();
            basketHelperVal = dataObj.getBallHelper();
        }
        else if (Application.loadedLevel == 3)
        {
            basketHelperVal = 6.0f;
        }

        // The real scoring band runs from 31.2 to 33.5 percent of screen height, and the helper
        // widens it on both sides. With the scene 3 helper of 6.0, any swipe between 25.2 and 39.5
        // counts as inside the band.
        minBasketVal = 31.2f - basketHelperVal;
        maxBasketVal = 33.5f + basketHelperVal;

        spawnPos = transform.position;
        shadowAC.SetTrigger("triggerAnim");

        if(spawnDot == 3 || spawnDot == 4 || spawnDot == 5)
        {
            forceFactor = 1.35f;
        }

        // In scene 3, appliedTexture stays 0 because it is only loaded in scene 1.
        if (Application.loadedLevel != 2)
        {
            GetComponent<Renderer>().material.mainTexture = ballTextures[appliedTexture];
        }
        else if (PlayerPrefs.GetInt("bestfmball") == 1)
        {
            GetComponent<Renderer>().material.mainTexture = ballTextures[6];
        }
    }

    public void setBallStatus(int val)
    {
        // ballStatus serves as the texture index and also picks special behaviour in applyForce
        // and spawnNew, while ballVal is what setPoint receives. For -1, Random.Range(0, 2) gives
        // status 0 or 1.
        switch (val)
        {
            case -1:
                ballStatus = Random.Range(0, 2);
                ballVal = -1;
                break;
            case 0:
                ballStatus = 5;
                ballVal = 0;
                break;
            case 1:
                ballStatus = 6;
                ballVal = 1;
                break;
            case 2:
                ballStatus = 4;
                ballVal = 2;
                break;
        }
        GetComponent<Renderer>().material.mainTexture = ballTextures[ballStatus];
    }

    void Update()
    {
        //***PUSH CARD SECTION***//
        //General conditions in game part.
        distanceMode();

        if (isMouseDown)
        {
            if (trailObj != null)
            {
                Vector3 trailPos = canvasCam.ScreenToWorldPoint(Input.mousePosition);
                trailPos.z = -5.0f;
                trailObj.transform.position = trailPos;
            }

            // Dividing by 1.3 makes the counter reach 1 after 1.3 seconds of holding, and the
            // throw then fires without waiting for release.
            forceTimeCounter += Time.deltaTime / 1.3f;

            posDiff = calculatePossDiff(Input.mousePosition);

            // The bar is full at 40 percent, the same value at which applyForce caps the strength.
            gameUI.setBasketBar(posDiff / 40.0f);

            if (forceTimeCounter >= 1.0f && !isForce)
            {
                isMouseDown = false;
                lastPosition = Input.mousePosition;
                isForce = true;
                applyForce();
            }
        }
    }

    void distanceMode()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0) && !isForce)
        {
            firstPosition = Input.mousePosition;
            isMouseDown = true;
        }
        //Mouse is released and velocity vector is ended ball object start to go.
        if (Input.GetKeyUp(KeyCode.Mouse0) && !isForce)
        {
            //don't start if never touch pushcard
            if (firstPosition == Vector3.zero)
                return;

            isMouseDown = false;
            lastPosition = Input.mousePosition;
            isForce = true;
        }
        //Force is applied with velocity vector that is entered to function.
        if (isForce)
        {
            applyForce();
        }
    }

    void applyForce()
    {
        // Swipes of 9 percent or less never launch, and once the button is up resetValues discards
        // them. isForceApplied is never cleared in this class, so each ball launches at most once.
        if (posDiff > 9 && !isForceApplied)
        {
            if (posDiff > minBasketVal && posDiff < maxBasketVal)
            {
                // Inside the widened band but outside the real one, the value is replaced by a
                // random 31.2 to 33.5. Random.Range with ints excludes 336, so the largest value
                // is 33.5.
                if (posDiff <= 31.2f || posDiff >= 33.5f)
                {
                    posDiff = Random.Range(312, 336) / 10.0f;
                }
            }
            else if (posDiff > 40)
            {
                posDiff = 40;
            }

            // Status 4 replaces any strength between 30.5 and 34 with a value from 31.26 to 31.56.
            if (ballStatus == 4 && posDiff > 30.5f && posDiff < 34.0f)
            {
                posDiff = Random.Range(3126, 3157) / 100.0f;
            }

            ballRB.isKinematic = false;

            // The vertical swipe drives both forward and upward force, and posDiffx steers
            // sideways. Example: posDiff 32 with forceFactor 1 gives 310.4 forward and 608 up.
            Vector3 forceVector = mainCam.transform.forward * posDiff * 9.7f * forceFactor + mainCam.transform.right * posDiffx * 2.0f + mainCam.transform.up * posDiff * 19.00f;
            ballRB.AddForce(forceVector);
            ballRB.AddTorque(Vector3.forward * -20);
            shadowAC.SetTrigger("triggerAnim");

            posDiff = 0.0f;
            posDiffx = 0.0f;

            resetValues();
            isForceApplied = true;

            // Status 6 starts GameController's energy ball period instead of camera movement, and
            // spawnNew also skips the respawn for it.
            if (ballStatus != 6)
            {
                camController.setMovementStatus(true);
            }
            else
            {
                controller.energyBallPeriod();
            }

            if (isFire)
            {
                playSound("throw");
            }
        }
        else if(!isMouseDown)
        {
            //if player didn't spin card ball doesn't move and force vector is reset.
            resetValues();
        }
    }

    void resetValues()
    {
        isForce = false;
        lastPosition = Vector3.zero;
        firstPosition = Vector3.zero;
        forceTimeCounter = 0;
    }

    float calculatePossDiff(Vector3 lastPos)
    {
        // Both axes are percentages of screen size, so swipe strength does not depend on
        // resolution. Example: on a 1920-pixel-tall screen, a move from y 200 to y 800 gives 41.67
        // minus 10.42, which is 31.25. A sideways drift under 20 percent is zeroed.
        posDiffx = lastPos.x * 100 / Screen.width - firstPosition.x * 100 / Screen.width;
        if (Mathf.Abs(posDiffx) < 20)
        {
            posDiffx = 0;
        }

        return lastPos.y * 100 / Screen.height - firstPosition.y * 100 / Screen.height;
    }

    void spawnNew()
    {
        // A ball that hits the ground without scoring clears GameController's fireball and perfect
        // shot flags.
        if (!isBasket)
        {
            controller.setFireballStatus(false);
            controller.setPerfectShotStatus(false);
        }

        isBasket = false;

        if (ballStatus != 6)
        {
            controller.spawnBall();
        }

        Destroy(gameObject);
    }

    void playSound(string val)
    {
        if (PlayerPrefs.GetFloat("SFXValue") == 0)
        {
            return;
        }

        GameObject inst = null;

        switch (val)
        {
            case "hitRim":
                inst = hitRimClip;
                break;
            case "dribbling":
                inst = dribblingClip;
                break;
            case "swish":
                inst = swishClip;
                break;
            case "throw":
                inst = throwSound;
                break;
        }

        GameObject ins = Instantiate(inst);
        ins.GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("SFXValue");
        Destroy(ins, 3.5f);
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.name == "col1")
        {
            isCol1 = true;
        }
        if (col.gameObject.name == "col2")
        {
            isCol2 = true;
        }


        // A basket needs both trigger volumes entered, in either order. It is perfect only if no
        // PotaMesh collision happened since the last basket. The flags are cleared afterwards so
        // the next basket is judged afresh.
        if (isCol1 && isCol2)
        {
            if (!isCollideWithMesh)
            {
                controller.setPerfectShotStatus(true);
            }
            else
            {
                controller.setPerfectShotStatus(false);
            }

            playSound("swish");
            controller.setPoint(ballVal);
            isBasket = true;

            isCol1 = false;
            isCol2 = false;
            isCollideWithMesh = false;
        }

    }

    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.tag == "PotaMesh")
        {
            playSound("hitRim");
            // The rim sound plays on every hit, but after the ground has been hit the camera and
            // perfect-shot state are left alone.
            if (isCollisionDetected)
                return;

            camController.setMovementStatus(false);

            isCollideWithMesh = true;
        }
        else if (col.gameObject.tag == "yer")
        {
            playSound("dribbling");
            gameUI.resetBasketBar();
            if (isCollisionDetected)
                return;

            camController.setMovementStatus(false);

            isCollisionDetected = true;
            // isCollisionDetected lets this run only once, so spawnNew is scheduled once, 0.4
            // seconds after the first bounce.
            Invoke("spawnNew", 0.4f);
        }
    }

    public void setFireStatus(bool status)
    {
        isFire = status;
    }
}
