/*
 * Drives a progress bar with three star checkpoints. Initialize must run before SetLevelProgress:
 * it caches the text color, builds the tween configs, stores the thresholds, rotates each
 * checkpoint into place around the bar, resets the stars to empty and then shows zero progress.
 * SetLevelProgress tweens the fill towards the completed share of the third threshold, scaled by
 * ProgresFactor. It lights any reached star only once that tween ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelProgressController : MonoBehaviour
{

	public Image LevelProgressImage;
	public Image LevelProgressImageBackground;
	public Text LevelProgressText;
	public Color _originalLevelProgressTextColor;
	public Image LevelProgressStartImage;
	private GoTweenConfig _completedTweenConfig;

	public Sprite Star_Full;
	public Sprite Star_Empty;

	public RectTransform FirstCheckpoint;
	private Image _firstStar;

	public RectTransform SecondCheckpoint;
	private Image _secondStar;

	public RectTransform ThirdCheckpoint;
	private Image _thirdStar;

	[Range(0,1)]
	public float ProgresFactor;
	private int _total;
	private int _completed;
	private int _star1;
	private int _star2;
	private int _star3;

	private GoTweenConfig _starEffectConfig;

	private bool _initialized;

	public void SetLevelProgress(int completed, int total = -1)
	{
		LevelProgressStartImage.gameObject.SetActive(completed > 0);
		// The casts avoid integer division: 6 completed of a total of 12 with ProgresFactor 0.75
		// gives 0.5 × 0.75 = 0.375.
		float fillAmount = (float) completed / (float)_total  * ProgresFactor;

		// Stars are judged only after the fill tween ends; each star reached and still empty fills,
		// so a jump past a threshold fills the star it skipped too.
		Go.to(LevelProgressImage, 0.3f, new GoTweenConfig().floatProp("fillAmount", fillAmount, false)).setOnCompleteHandler(delegate(AbstractGoTween t)
		{
			if (_star1 <= completed && _firstStar.sprite != Star_Full)
			{
				_firstStar.sprite = Star_Full;
				// The star shrinks to a tenth of its size, and the Punch tween back to full scale
				// makes it pop.
				_firstStar.rectTransform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
				Go.to(_firstStar.rectTransform, 0.5f, _starEffectConfig);
				LevelProgressText.color = Color.green;
				LevelProgressText.gameObject.GetComponent<Outline>().enabled = false;
				// The text pulses to 1.5× for eight ping-pong iterations while green, then returns
				// to its cached color and outline.
				Go.to(LevelProgressText.rectTransform, 0.25f, _completedTweenConfig).setOnCompleteHandler( delegate(AbstractGoTween t1)
				{
					LevelProgressText.color = _originalLevelProgressTextColor;
					LevelProgressText.gameObject.GetComponent<Outline>().enabled = true;
				});
			} 
			if (_star2 <= completed && _secondStar.sprite != Star_Full)
			{
				_secondStar.sprite = Star_Full;
				_secondStar.rectTransform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
				Go.to(_secondStar.rectTransform, 0.5f, _starEffectConfig);

			} 
			if (_star3 <= completed && _thirdStar.sprite != Star_Full)
			{
				_thirdStar.sprite = Star_Full;
				_thirdStar.rectTransform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
				Go.to(_thirdStar.rectTransform, 0.5f, _starEffectConfig);
			}
		});

		// The label counts against the first-star threshold, not against the total.
		LevelProgressText.text = completed + "/" + _star1;
		
	}	

	public void Initialize(int star1, int star2, int star3)
	{
		_originalLevelProgressTextColor = LevelProgressText.color;
		_completedTweenConfig = new GoTweenConfig().scale(new Vector3(1.5f, 1.5f, 1.5f)).setEaseType(GoEaseType.QuadInOut).setIterations(8, GoLoopType.PingPong);
		_starEffectConfig = new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.Punch);
		LevelProgressStartImage.gameObject.SetActive(false);
		_star1 = star1;
		_star2 = star2;
		_star3 = star3;

		// The third threshold is the full length of the bar, so the third star sits at the end of
		// the fill.
		_total = _star3;
		// Rotation matches the fill fraction: with star1 4, total 12 and factor 0.75, this gives
		// 360 × 0.333 × 0.75 = 90 degrees.
		FirstCheckpoint.rotation = Quaternion.Euler(0,0,360*((float)_star1/(float)_total)*ProgresFactor);
		_firstStar = FirstCheckpoint.GetComponentInChildren<Image>();
		_firstStar.sprite = Star_Empty;
		// This resets the star to an upright rotation after its parent checkpoint has been
		// rotated.
		_firstStar.transform.rotation = Quaternion.identity;

		SecondCheckpoint.rotation = Quaternion.Euler(0,0,360*((float)_star2/(float)_total)*ProgresFactor);
		_secondStar = SecondCheckpoint.GetComponentInChildren<Image>();
		_secondStar.sprite = Star_Empty;
		_secondStar.transform.rotation = Quaternion.identity;

		ThirdCheckpoint.rotation = Quaternion.Euler(0,0,360*((float)_star3/(float)_total)*ProgresFactor);
		_thirdStar = ThirdCheckpoint.GetComponentInChildren<Image>();
		_thirdStar.sprite = Star_Empty;
		_thirdStar.transform.rotation = Quaternion.identity;

		// The background fills only as far as the bar can reach.
		LevelProgressImageBackground.fillAmount = 1 * ProgresFactor;
		// Progress 0 hides the start image and tweens the fill to zero.
		SetLevelProgress(0);
	}


}
