using UnityEngine;

/// <summary>
/// Shows its object and pulses its scale (the tutorial hands and arrows): once, or until KillPulse
/// hides it again.
/// </summary>
public class Pulsar : MonoBehaviour
{
	public float Scale = 1.2f;
	public float Duration = 0.4f;

	GoTween _tween;
	Vector3 _scale;

	public void StartPulse(bool once)
	{
		KillPulse();
		gameObject.SetActive(true);
		_scale = transform.localScale;
		_tween = Go.to(transform, Duration, new GoTweenConfig().scale(_scale * Scale).setIterations(once ? 2 : -1, GoLoopType.PingPong).setEaseType(GoEaseType.SineInOut));
	}

	public void KillPulse()
	{
		if (_tween != null)
		{
			_tween.destroy();
			_tween = null;
			transform.localScale = _scale;
			gameObject.SetActive(false);
		}
	}
}
