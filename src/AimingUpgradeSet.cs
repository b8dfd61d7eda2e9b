/*
 * Drives a four-arm crosshair whose spread grows with Recoil and Movement. Each frame, Update
 * reads the sight limits from the current weapon's recoil parameters and places each arm at
 * (MinSize + size * MaxSizeIncrease) * accuracy. The size is the larger of the two curve values.
 * Movement decays over time, but Recoil is not changed in this class. Alert tints all five sprites
 * red or white.
 */
using UnityEngine;

public class AimingUpgradeSet : MonoBehaviour
{
	public AnimationCurve sightSizeCurve;
	public AnimationCurve movementSightSizeCurve;
	public float Recoil;
	public float Movement;
	public float MovementDecrease = 0.012f;
	public GameObject left;
	public GameObject right;
	public GameObject top;
	public GameObject down;
	public GameObject center;
	
	public float MinSize { get; set; }
	public float MaxSizeIncrease { get; set; }
	public PlayerWeapon PlayerWeapon { get; set; }

    public UISprite[] aimSprites;
    private bool _alert = false;

    /// <summary>
    /// MinSize is only set in Update, so unless it is assigned earlier, the arms start at the
    /// centre.
    /// </summary>
    void Start()
    {
        left.transform.localPosition = new Vector3(-MinSize, 0, 0);
        right.transform.localPosition = new Vector3(MinSize, 0, 0);
        top.transform.localPosition = new Vector3(0, MinSize, 0);
        down.transform.localPosition = new Vector3(0, -MinSize, 0);
        center.transform.localPosition = new Vector3(0, 0, 0);

        // Any aimSprites assigned in the inspector are replaced here, so Alert depends on Start
        // having run.
        aimSprites = new UISprite[5];
        aimSprites[0] = top.GetComponent<UISprite>();
        aimSprites[1] = right.GetComponent<UISprite>();
        aimSprites[2] = down.GetComponent<UISprite>();
        aimSprites[3] = left.GetComponent<UISprite>();
        aimSprites[4] = center.GetComponent<UISprite>();
    }

	void Update()
	{
		float accuracy = PlayerWeapon.CurrentWeapon.Accuracy;
		
		MinSize = PlayerWeapon.CurrentWeapon.recoilParameters.sightMinSize;
		MaxSizeIncrease = PlayerWeapon.CurrentWeapon.recoilParameters.sightMaxSizeIncrease;
		
		if (Recoil > 0 || Movement > 0)
		{
			// For example, MinSize 20, size 0.5, MaxSizeIncrease 40 and accuracy 1 put the arms at
			// ±40.
			float size = Mathf.Max(sightSizeCurve.Evaluate(Recoil), movementSightSizeCurve.Evaluate(Movement));
			left.transform.localPosition = new Vector3(-MinSize - (size * MaxSizeIncrease), 0, 0) * accuracy;
			right.transform.localPosition = new Vector3((MinSize + (size * MaxSizeIncrease)), 0, 0) * accuracy;
			top.transform.localPosition = new Vector3(0, (MinSize + (size * MaxSizeIncrease)), 0) * accuracy;
			down.transform.localPosition = new Vector3(0, -MinSize - (size * MaxSizeIncrease), 0) * accuracy;
		}
		
		// When both values are zero, the arms keep their last positions. MovementDecrease is
		// applied per second, and the subtraction can take Movement slightly below zero.
		if (Movement > 0)
		{
			Movement -= MovementDecrease * Time.deltaTime;
		}
	}

    public bool Alert
    {
        set
        {
            _alert = value;
            if (_alert)
            {
                for (int i = 0; i < aimSprites.Length; i++)
                {
                    aimSprites[i].color = Color.red;
                }
            }
            else
            {
                for (int i = 0; i < aimSprites.Length; i++)
                {
                    aimSprites[i].color = Color.white;
                }
            }
        }
        get
        {
            return _alert;
        }
    }


}
