/// <summary>
/// The game's sound names: each is the name its sound is played under by the SoundManager.
/// </summary>
public static class CustomSoundMapping
{
    /// <summary>
    /// Each constant's value is the same text as its name, so the identifier used in code is
    /// exactly the sound name requested. Changing a value changes which sound is asked for.
    /// </summary>
    public static class Map
    {
        public const string BirdsSound = "BirdsSound";
        public const string CorridorMusic = "CorridorMusic";
        public const string GameMusic = "GameMusic";
        public const string GarfieldWalkingLoop = "GarfieldWalkingLoop";
        /// <summary>
        /// The cut's sound and its end sound are separate names, so callers request them with
        /// separate calls.
        /// </summary>
        public const string HeroCuttingHair = "HeroCuttingHair";
        public const string HeroCuttingHairEnd = "HeroCuttingHairEnd";
        public const string HeroUseBroom = "HeroUseBroom";
        public const string MapStarsAnimation = "MapStarsAnimation";
        public const string MenuClose = "MenuClose";
        public const string MenuTap = "MenuTap";
        public const string MusicMenu = "MusicMenu";
        public const string MusicPowerupTom = "MusicPowerupTom";
        public const string PatronAngerStart = "PatronAngerStart";
        public const string PatronBlockDeny = "PatronBlockDeny";
        public const string PatronBlocking = "PatronBlocking";
        public const string PatronLeaveStopped = "PatronLeaveStopped";
        public const string PowerupOdieDistract = "PowerupOdieDistract";
        public const string ScissorsLoadingSound = "ScissorsLoadingSound";
        public const string TapLevelOnMap = "TapLevelOnMap";
        public const string TaxiSound = "TaxiSound";
        public const string TomAppear = "TomAppear";
        public const string TomLeave = "TomLeave";
        public const string WizardPoof = "WizardPoof";
        public const string WizardVanish = "WizardVanish";
    }
}
