using TabTale;
using UnityEngine;

public class HeroAnimatorFXSoundDispatch : GameView
{
	public HeroAnimatorFXSoundDispatch() {} 
	[Inject]public SoundManager soundManager { get; set; }
	
	public void BroomingHero()
	{
		// Skips playback while the clip named HeroUseBroom is still playing on the Main layer, so
		// repeated calls during one clip do not overlap it.
		if(!soundManager.IsClipPlaying("HeroUseBroom", SoundLayer.Main))
		{
			soundManager.PlaySound(CustomSoundMapping.Map.HeroUseBroom, SoundLayer.Main, false);
		}//if
	}

	public void CuttingHairHero()
	{
		// Same guard as the broom sound, keyed on the HeroCuttingHair clip name.
		if(!soundManager.IsClipPlaying("HeroCuttingHair", SoundLayer.Main))
		{
			soundManager.PlaySound(CustomSoundMapping.Map.HeroCuttingHair, SoundLayer.Main, false);
		}//if
	}
	
	public void EndCuttingHairHero()
	{}
}//HeroAnimatorFXSoundDispatch
