/// <summary>
/// Holds string names as public compile-time constants, so other code can refer to a name such as
/// SpriteID.SHOP_ICON instead of typing the literal text. The class has only const members and no
/// fields, methods or logic, so it does nothing at run time. Because each member is const, C#
/// copies its value into every place that uses it: a changed value reaches other assemblies only
/// after they are rebuilt, and the members can appear in switch case labels and attribute
/// arguments. An alphabetized general block comes first, followed by three groups of hairstyle
/// layer names and locked/unlocked icon names.
/// </summary>
public class SpriteID
{
	/// <summary>
	/// Constant names are upper-case forms of the values, but the values mix case ("ADS",
	/// "arrow_right", "Blue_BG_gradient"). Default C# string equality is ordinal and
	/// case-sensitive, so "ads" does not equal ADS; any comparison must use the exact value text.
	/// </summary>
	public const string ADS = "ADS";
	/// <summary>
	/// ADS_Pack, ALL_Pack and Coin_Pack share a capitalised "_Pack" suffix, while START_PACK_IMAGE
	/// and START_PACK_TOM use lower-case "start_pack_". A case-sensitive test for "_Pack" therefore
	/// matches the first three and not the start pack values.
	/// </summary>
	public const string ADS_PACK = "ADS_Pack";
	public const string ALL_PACK = "ALL_Pack";
	public const string ARROW_RIGHT = "arrow_right";
	/// <summary>
	/// Six colour variants share the lower-case "bg_" prefix, and no list ties them together. "bg_"
	/// plus a lower-case colour yields these exact values for blue, green, orange, purple, red and
	/// yellow; for example "bg_" + "red" equals BG_RED.
	/// </summary>
	public const string BG_BLUE = "bg_blue";
	public const string BG_GREEN = "bg_green";
	public const string BG_ORANGE = "bg_orange";
	public const string BG_PURPLE = "bg_purple";
	public const string BG_RED = "bg_red";
	public const string BG_YELLOW = "bg_yellow";
	/// <summary>
	/// This value starts with a capital and spells BG in capitals, so the "bg_" plus colour pattern
	/// above does not produce it.
	/// </summary>
	public const string BLUE_BG_GRADIENT = "Blue_BG_gradient";
	public const string CAP_COINS = "cap_coins";
	public const string CATALOG_ICON = "catalog_icon";
	public const string CHECKBOX = "checkbox";
	public const string CLOCK_BASE = "clock_base";
	/// <summary>
	/// Values ending in "_boost" are spread out by alphabet rather than grouped: this one,
	/// FULL_PACK_BOOST, REMOVE_ADS_BOOST and TOM_TAFFY_BOOST share that suffix.
	/// </summary>
	public const string COIN_DOUBLER_BOOST = "coin_doubler_boost";
	public const string COIN_PACK = "Coin_Pack";
	public const string FULL_PACK_BOOST = "full_pack_boost";
	public const string GIFT_BOX_CT4 = "gift_box_CT4";
	/// <summary>
	/// Five styles (Color, CurlyMess, MessBraids, Messy, Wet) each have a phase_1 and a phase_2
	/// value that differ only in the last digit, so "Hairstyle_Wet_phase_" + 2 equals
	/// HAIRSTYLE_WET_PHASE_2. No phase_3 is defined, so building a higher number gives text that no
	/// constant here holds.
	/// </summary>
	public const string HAIRSTYLE_COLOR_PHASE_1 = "Hairstyle_Color_phase_1";
	public const string HAIRSTYLE_COLOR_PHASE_2 = "Hairstyle_Color_phase_2";
	public const string HAIRSTYLE_CURLYMESS_PHASE_1 = "Hairstyle_CurlyMess_phase_1";
	public const string HAIRSTYLE_CURLYMESS_PHASE_2 = "Hairstyle_CurlyMess_phase_2";
	public const string HAIRSTYLE_MESSBRAIDS_PHASE_1 = "Hairstyle_MessBraids_phase_1";
	public const string HAIRSTYLE_MESSBRAIDS_PHASE_2 = "Hairstyle_MessBraids_phase_2";
	public const string HAIRSTYLE_MESSY_PHASE_1 = "Hairstyle_Messy_phase_1";
	public const string HAIRSTYLE_MESSY_PHASE_2 = "Hairstyle_Messy_phase_2";
	public const string HAIRSTYLE_WET_PHASE_1 = "Hairstyle_Wet_phase_1";
	public const string HAIRSTYLE_WET_PHASE_2 = "Hairstyle_Wet_phase_2";
	/// <summary>
	/// The two helpfriend values differ only in the character word. Their suffix is "_booster", not
	/// the "_boost" used by the boost values.
	/// </summary>
	public const string HELPFRIEND_TAFFY_BOOSTER = "helpfriend_taffy_booster";
	public const string HELPFRIEND_TOM_BOOSTER = "helpfriend_tom_booster";
	public const string HERO_LOSE_1 = "hero_lose_1";
	/// <summary>
	/// Five coin entries and a reward video entry share "IAP_" followed by CamelCase text. They are
	/// ordered by constant name (Bag, Chest, Heap, Stack, Vault), and that order says nothing about
	/// any amount.
	/// </summary>
	public const string IAP_BAGOFCOINS = "IAP_BagOfCoins";
	public const string IAP_CHESTOFCOINS = "IAP_ChestOfCoins";
	public const string IAP_HEAPOFCOINS = "IAP_HeapOfCoins";
	public const string IAP_REWARDVIDEO = "IAP_RewardVideo";
	public const string IAP_STACKOFCOINS = "IAP_StackOfCoins";
	/// <summary>
	/// This value is IAP_STACKOFCOINS with one trailing underscore, so the two strings compare
	/// unequal. Any lookup that trims trailing underscores would treat them as the same key.
	/// </summary>
	public const string IAP_STACKOFCOINS_ = "IAP_StackOfCoins_";
	public const string IAP_VAULTOFCOINS = "IAP_VaultOfCoins";
	/// <summary>
	/// Three related values share "icon_placement": the plain one, a "_bg" one and a "_yellow" one.
	/// </summary>
	public const string ICON_PLACEMENT = "icon_placement";
	public const string ICON_PLACEMENT_BG = "icon_placement_bg";
	public const string ICON_PLACEMENT_YELLOW = "icon_placement_yellow";
	public const string MARKER = "marker";
	public const string MARKER_GREEN = "marker_green";
	public const string MB_BLUE_FRAME = "mb_blue_frame";
	public const string ME_ICON = "me_icon";
	/// <summary>
	/// Music and sound each have an on value and an off value, stored as separate constants.
	/// Nothing here maps a bool to a name, so code showing a toggle has to choose between MUSIC_ON
	/// and MUSIC_OFF, or between SOUND_ON and SOUND_OFF, itself.
	/// </summary>
	public const string MUSIC_OFF = "music_off";
	public const string MUSIC_ON = "music_on";
	public const string PILE_COINS = "pile_coins";
	/// <summary>
	/// Each of the six power-up icons (invisibility, lasagna, odie, pookie, summontom, timefreeze)
	/// has a twin whose value adds "_tutorial". Appending that suffix to any of these six gives its
	/// partner, for example "powerup_ico_odie" + "_tutorial" equals POWERUP_ICO_ODIE_TUTORIAL.
	/// </summary>
	public const string POWERUP_ICO_INVISIBILITY = "powerup_ico_invisibility";
	public const string POWERUP_ICO_INVISIBILITY_TUTORIAL = "powerup_ico_invisibility_tutorial";
	public const string POWERUP_ICO_LASAGNA = "powerup_ico_lasagna";
	public const string POWERUP_ICO_LASAGNA_TUTORIAL = "powerup_ico_lasagna_tutorial";
	public const string POWERUP_ICO_ODIE = "powerup_ico_odie";
	public const string POWERUP_ICO_ODIE_TUTORIAL = "powerup_ico_odie_tutorial";
	public const string POWERUP_ICO_POOKIE = "powerup_ico_pookie";
	public const string POWERUP_ICO_POOKIE_TUTORIAL = "powerup_ico_pookie_tutorial";
	public const string POWERUP_ICO_SUMMONTOM = "powerup_ico_summontom";
	public const string POWERUP_ICO_SUMMONTOM_TUTORIAL = "powerup_ico_summontom_tutorial";
	public const string POWERUP_ICO_TIMEFREEZE = "powerup_ico_timefreeze";
	public const string POWERUP_ICO_TIMEFREEZE_TUTORIAL = "powerup_ico_timefreeze_tutorial";
	/// <summary>
	/// This value shares "powerup_" but not "powerup_ico_", so a prefix test for "powerup_ico_"
	/// excludes it.
	/// </summary>
	public const string POWERUP_LIGHTS2 = "powerup_lights2";
	public const string REMOVE_ADS_BOOST = "remove_ads_boost";
	public const string REVIVE_BG = "revive_bg";
	public const string REWARD_ICON_LABEL = "reward_icon_label";
	public const string SETTINGS_BLUE_BUTTON = "settings_blue_button";
	public const string SETTINGS_ICON = "settings_icon";
	public const string SHOP_ICON = "shop_icon";
	public const string SHOP_ITEM_BG_YELLOW = "shop_item_bg_yellow";
	public const string SMALL_PANEL_BG = "small_panel_bg";
	public const string SOUND_OFF = "sound_off";
	public const string SOUND_ON = "sound_on";
	public const string START_PACK_IMAGE = "start_pack_image";
	public const string START_PACK_TOM = "start_pack_tom";
	/// <summary>
	/// Nine capitalised outfit values under "Taffy_" each have a "Tom_" value with the same
	/// remaining text. Replacing "Taffy_" with "Tom_" therefore maps, for example, Taffy_Ninja to
	/// Tom_Ninja. Tom_Happy has no Taffy_ partner.
	/// </summary>
	public const string TAFFY_CLASSY_UNIFORM = "Taffy_Classy_Uniform";
	/// <summary>
	/// Scroll values for this character follow "taffy_costume_&lt;name&gt;_scroll", but the Tom
	/// scroll values below drop the word "costume" ("tom_&lt;name&gt;_scroll"), so one pattern
	/// cannot build both sets.
	/// </summary>
	public const string TAFFY_COSTUME_ADVENTUREGIRL_SCROLL = "taffy_costume_adventuregirl_scroll";
	public const string TAFFY_COSTUME_CLASSIC_SCROLL = "taffy_costume_classic_scroll";
	public const string TAFFY_COSTUME_COOLGIRL_SCROLL = "taffy_costume_coolgirl_scroll";
	public const string TAFFY_COSTUME_EGYPTGIRL_SCROLL = "taffy_costume_egyptgirl_scroll";
	public const string TAFFY_COSTUME_FLYGIRL_SCROLL = "taffy_costume_flygirl_scroll";
	public const string TAFFY_COSTUME_MONSTERGIRL_SCROLL = "taffy_costume_monstergirl_scroll";
	public const string TAFFY_COSTUME_MUMMYGIRL_SCROLL = "taffy_costume_mummygirl_scroll";
	public const string TAFFY_COSTUME_PIRATEGIRL_SCROLL = "taffy_costume_pirategirl_scroll";
	public const string TAFFY_COSTUME_SKELETONGIRL_SCROLL = "taffy_costume_skeletongirl_scroll";
	public const string TAFFY_COSTUME_SPORTGIRL_SCROLL = "taffy_costume_sportgirl_scroll";
	public const string TAFFY_ELVIS = "Taffy_Elvis";
	public const string TAFFY_FAILED = "taffy_failed";
	public const string TAFFY_FAT_BURNER = "Taffy_Fat_Burner";
	public const string TAFFY_GOLD_DIGGER = "Taffy_Gold_Digger";
	public const string TAFFY_HIGHCLASS = "Taffy_HighClass";
	public const string TAFFY_NINJA = "Taffy_Ninja";
	public const string TAFFY_OLDS_COOL = "Taffy_Olds_Cool";
	public const string TAFFY_PARTY_ANIMAL = "Taffy_Party_Animal";
	/// <summary>
	/// The pause values are not parallel: this one ends in "_revive", while TOM_PAUSE and
	/// TAMMY_PAUSE are just "&lt;name&gt;_pause".
	/// </summary>
	public const string TAFFY_PAUSE_REVIVE = "taffy_pause_revive";
	public const string TAFFY_STARWARS = "Taffy_StarWars";
	/// <summary>
	/// Both characters have a victory value, but the failure values are named differently:
	/// "taffy_failed" here and HERO_LOSE_1 above. HERO_LOSE_1 carries a digit, and no "_2" value
	/// exists.
	/// </summary>
	public const string TAFFY_VICTORY = "taffy_victory";
	public const string TAMMY_PAUSE = "tammy_pause";
	/// <summary>
	/// Tom's scroll values are interleaved with his other entries by alphabet. Their middle words
	/// do not mirror the Taffy set one for one ("pirate" against "pirategirl", "skeletboy" against
	/// "skeletongirl"), so swapping "boy" and "girl" does not map between the two sets.
	/// </summary>
	public const string TOM_CLASSIC_SCROLL = "tom_classic_scroll";
	public const string TOM_CLASSY_UNIFORM = "Tom_Classy_Uniform";
	public const string TOM_COOLBOY_SCROLL = "tom_coolboy_scroll";
	public const string TOM_COWBOY_SCROLL = "tom_cowboy_scroll";
	public const string TOM_DRACULBOY_SCROLL = "tom_draculboy_scroll";
	public const string TOM_EGYPTBOY_SCROLL = "tom_egyptboy_scroll";
	public const string TOM_ELVIS = "Tom_Elvis";
	public const string TOM_FAT_BURNER = "Tom_Fat_Burner";
	public const string TOM_GANGSTERBOY_SCROLL = "tom_gangsterboy_scroll";
	public const string TOM_GOLD_DIGGER = "Tom_Gold_Digger";
	public const string TOM_HAPPY = "Tom_Happy";
	public const string TOM_HIGHCLASS = "Tom_HighClass";
	public const string TOM_MUMMYBOY_SCROLL = "tom_mummyboy_scroll";
	public const string TOM_NINJA = "Tom_Ninja";
	public const string TOM_OLDS_COOL = "Tom_Olds_Cool";
	public const string TOM_PARTY_ANIMAL = "Tom_Party_Animal";
	public const string TOM_PAUSE = "tom_pause";
	public const string TOM_PIRATE_SCROLL = "tom_pirate_scroll";
	public const string TOM_SKELETBOY_SCROLL = "tom_skeletboy_scroll";
	public const string TOM_SPORTBOY_SCROLL = "tom_sportboy_scroll";
	public const string TOM_STARWARS = "Tom_StarWars";
	/// <summary>
	/// This value and TOM_TUFFY_ICON differ in more than the suffix: one spells "taffy" and the
	/// other "tuffy", so they cannot be built from one shared character word.
	/// </summary>
	public const string TOM_TAFFY_BOOST = "tom_taffy_boost";
	public const string TOM_TUFFY_ICON = "tom_tuffy_icon";
	public const string TOM_VICTORY = "tom_victory";
	public const string UNLOCK_ALL_SALONS_ICON = "unlock_all_salons_icon";
	public const string UNLOCK_BOOSTER_LIGHT_BG = "unlock_booster_light_bg";
	public const string UNLOCK_COSTUMES = "unlock_costumes";
	/// <summary>
	/// The value is the two-character text "X2" with an upper-case X. It is a string, not a number.
	/// </summary>
	public const string X2 = "X2";

	/// <summary>
	/// Default layer names follow "Hairstyle_&lt;Style&gt;_default_&lt;layer&gt;". Every style in
	/// this group has a _front value, and all except Joker, Schoolgirl and SkaterDude also have a
	/// _back value. Code that builds a back name from text must handle those three styles, whose
	/// back names are not defined here.
	/// </summary>
	public const string HAIRSTYLE_DAMEEDNA_DEFAULT_BACK = "Hairstyle_DameEdna_default_back";
	public const string HAIRSTYLE_DAMEEDNA_DEFAULT_FRONT = "Hairstyle_DameEdna_default_front";
	public const string HAIRSTYLE_FRECHA_DEFAULT_BACK = "Hairstyle_Frecha_default_back";
	public const string HAIRSTYLE_FRECHA_DEFAULT_FRONT = "Hairstyle_Frecha_default_front";
	public const string HAIRSTYLE_JOKER_DEFAULT_FRONT = "Hairstyle_Joker_default_front";
	public const string HAIRSTYLE_LATINACHICK_DEFAULT_BACK = "Hairstyle_LatinaChick_default_back";
	public const string HAIRSTYLE_LATINACHICK_DEFAULT_FRONT = "Hairstyle_LatinaChick_default_front";
	public const string HAIRSTYLE_MAUI_DEFAULT_BACK = "Hairstyle_Maui_default_back";
	public const string HAIRSTYLE_MAUI_DEFAULT_FRONT = "Hairstyle_Maui_default_front";
	public const string HAIRSTYLE_MELISSA_DEFAULT_BACK = "Hairstyle_Melissa_default_back";
	public const string HAIRSTYLE_MELISSA_DEFAULT_FRONT = "Hairstyle_Melissa_default_front";
	public const string HAIRSTYLE_POSHBLONDE_DEFAULT_BACK = "Hairstyle_PoshBlonde_default_back";
	public const string HAIRSTYLE_POSHBLONDE_DEFAULT_FRONT = "Hairstyle_PoshBlonde_default_front";
	public const string HAIRSTYLE_RILA_DEFAULT_BACK = "Hairstyle_Rila_default_back";
	public const string HAIRSTYLE_RILA_DEFAULT_FRONT = "Hairstyle_Rila_default_front";
	public const string HAIRSTYLE_RONALDINHO_DEFAULT_BACK = "Hairstyle_Ronaldinho_default_back";
	public const string HAIRSTYLE_RONALDINHO_DEFAULT_FRONT = "Hairstyle_Ronaldinho_default_front";
	public const string HAIRSTYLE_SCHOOLGIRL_DEFAULT_FRONT = "Hairstyle_Schoolgirl_default_front";
	public const string HAIRSTYLE_SKATERDUDE_DEFAULT_FRONT = "Hairstyle_SkaterDude_default_front";

	/// <summary>
	/// Final layer names follow "Hairstyle_&lt;Style&gt;_final_&lt;layer&gt;". All 25 styles here
	/// have _front, fifteen also have _back, and Elsa alone adds a third layer, _mid.
	/// </summary>
	public const string HAIRSTYLE_BOB_FINAL_BACK = "Hairstyle_Bob_final_back";
	public const string HAIRSTYLE_BOB_FINAL_FRONT = "Hairstyle_Bob_final_front";
	public const string HAIRSTYLE_BRAIDS_FINAL_BACK = "Hairstyle_Braids_final_back";
	public const string HAIRSTYLE_BRAIDS_FINAL_FRONT = "Hairstyle_Braids_final_front";
	public const string HAIRSTYLE_CRUELLA_FINAL_BACK = "Hairstyle_Cruella_final_back";
	public const string HAIRSTYLE_CRUELLA_FINAL_FRONT = "Hairstyle_Cruella_final_front";
	public const string HAIRSTYLE_DIANA_FINAL_BACK = "Hairstyle_Diana_final_back";
	public const string HAIRSTYLE_DIANA_FINAL_FRONT = "Hairstyle_Diana_final_front";
	public const string HAIRSTYLE_ELSA_FINAL_BACK = "Hairstyle_Elsa_final_back";
	public const string HAIRSTYLE_ELSA_FINAL_FRONT = "Hairstyle_Elsa_final_front";
	/// <summary>
	/// This is the only mid layer among all the hairstyle constants, so code that looks up just a
	/// back and a front value would never reach it.
	/// </summary>
	public const string HAIRSTYLE_ELSA_FINAL_MID = "Hairstyle_Elsa_final_mid";
	public const string HAIRSTYLE_FLAT_TOP_FINAL_FRONT = "Hairstyle_Flat_top_final_front";
	public const string HAIRSTYLE_GLAM_FINAL_BACK = "Hairstyle_Glam_final_back";
	public const string HAIRSTYLE_GLAM_FINAL_FRONT = "Hairstyle_Glam_final_front";
	public const string HAIRSTYLE_HALF_SHAVED_FINAL_BACK = "Hairstyle_Half_shaved_final_back";
	public const string HAIRSTYLE_HALF_SHAVED_FINAL_FRONT = "Hairstyle_Half_shaved_final_front";
	public const string HAIRSTYLE_JASMINE_FINAL_BACK = "Hairstyle_Jasmine_final_back";
	public const string HAIRSTYLE_JASMINE_FINAL_FRONT = "Hairstyle_Jasmine_final_front";
	public const string HAIRSTYLE_MARGE_FINAL_FRONT = "Hairstyle_Marge_final_front";
	public const string HAIRSTYLE_MULLET_FINAL_BACK = "Hairstyle_Mullet_final_back";
	public const string HAIRSTYLE_MULLET_FINAL_FRONT = "Hairstyle_Mullet_final_front";
	public const string HAIRSTYLE_PIXIE_FINAL_FRONT = "Hairstyle_Pixie_final_front";
	public const string HAIRSTYLE_PLAYMOBIL_FINAL_FRONT = "Hairstyle_Playmobil_final_front";
	public const string HAIRSTYLE_PRINCESS_LEIA_FINAL_FRONT = "Hairstyle_Princess_Leia_final_front";
	public const string HAIRSTYLE_PUNK_FINAL_FRONT = "Hairstyle_Punk_final_front";
	public const string HAIRSTYLE_QUINN_FINAL_BACK = "Hairstyle_Quinn_final_back";
	public const string HAIRSTYLE_QUINN_FINAL_FRONT = "Hairstyle_Quinn_final_front";
	public const string HAIRSTYLE_RAINBOW_FINAL_BACK = "Hairstyle_Rainbow_final_back";
	public const string HAIRSTYLE_RAINBOW_FINAL_FRONT = "Hairstyle_Rainbow_final_front";
	public const string HAIRSTYLE_RASTA_FINAL_BACK = "Hairstyle_Rasta_final_back";
	public const string HAIRSTYLE_RASTA_FINAL_FRONT = "Hairstyle_Rasta_final_front";
	public const string HAIRSTYLE_ROLLS_FINAL_FRONT = "Hairstyle_Rolls_final_front";
	public const string HAIRSTYLE_SIA_FINAL_BACK = "Hairstyle_Sia_final_back";
	public const string HAIRSTYLE_SIA_FINAL_FRONT = "Hairstyle_Sia_final_front";
	public const string HAIRSTYLE_SPIKES_FINAL_FRONT = "Hairstyle_Spikes_final_front";
	public const string HAIRSTYLE_THE_FRO_FINAL_BACK = "Hairstyle_The_Fro_final_back";
	public const string HAIRSTYLE_THE_FRO_FINAL_FRONT = "Hairstyle_The_Fro_final_front";
	public const string HAIRSTYLE_THE_POMPADOUR_FINAL_FRONT = "Hairstyle_The_Pompadour_final_front";
	/// <summary>
	/// Style words are not cased consistently: "snoop" stays lower-case after "The_", unlike
	/// "The_Fro" and "The_Pompadour". A lookup by value must keep that exact casing.
	/// </summary>
	public const string HAIRSTYLE_THE_SNOOP_FINAL_BACK = "Hairstyle_The_snoop_final_back";
	public const string HAIRSTYLE_THE_SNOOP_FINAL_FRONT = "Hairstyle_The_snoop_final_front";
	public const string HAIRSTYLE_T_MOHAWK_FINAL_FRONT = "Hairstyle_T_Mohawk_final_front";

	/// <summary>
	/// Icon values follow "Yb_&lt;letter&gt;_&lt;style&gt;_locked_icon" and
	/// "Yb_&lt;letter&gt;_&lt;style&gt;_unlocked_icon", and every style in this group has both,
	/// with locked listed first. The letter after "Yb_" is a, p or w, and entries are sorted by
	/// that letter and then by style. Style words here are spelled differently from the layer names
	/// ("flattop" against Flat_top, "raste" against Rasta, "spiked" against Spikes), so
	/// lower-casing or replacing text in a layer name does not produce an icon name.
	/// </summary>
	public const string YB_A_BOB_LOCKED_ICON = "Yb_a_bob_locked_icon";
	public const string YB_A_BOB_UNLOCKED_ICON = "Yb_a_bob_unlocked_icon";
	public const string YB_A_BRAIDS_LOCKED_ICON = "Yb_a_braids_locked_icon";
	public const string YB_A_BRAIDS_UNLOCKED_ICON = "Yb_a_braids_unlocked_icon";
	public const string YB_A_CRUELLA_LOCKED_ICON = "Yb_a_cruella_locked_icon";
	public const string YB_A_CRUELLA_UNLOCKED_ICON = "Yb_a_cruella_unlocked_icon";
	public const string YB_A_DIANA_LOCKED_ICON = "Yb_a_diana_locked_icon";
	public const string YB_A_DIANA_UNLOCKED_ICON = "Yb_a_diana_unlocked_icon";
	public const string YB_A_ELSA_LOCKED_ICON = "Yb_a_elsa_locked_icon";
	public const string YB_A_ELSA_UNLOCKED_ICON = "Yb_a_elsa_unlocked_icon";
	public const string YB_A_FLATTOP_LOCKED_ICON = "Yb_a_flattop_locked_icon";
	public const string YB_A_FLATTOP_UNLOCKED_ICON = "Yb_a_flattop_unlocked_icon";
	public const string YB_A_GLAM_LOCKED_ICON = "Yb_a_glam_locked_icon";
	public const string YB_A_GLAM_UNLOCKED_ICON = "Yb_a_glam_unlocked_icon";
	public const string YB_A_HALF_SHAVED_LOCKED_ICON = "Yb_a_half_shaved_locked_icon";
	public const string YB_A_HALF_SHAVED_UNLOCKED_ICON = "Yb_a_half_shaved_unlocked_icon";
	public const string YB_A_JASMINE_LOCKED_ICON = "Yb_a_jasmine_locked_icon";
	public const string YB_A_JASMINE_UNLOCKED_ICON = "Yb_a_jasmine_unlocked_icon";
	public const string YB_A_MARGE_LOCKED_ICON = "Yb_a_marge_locked_icon";
	public const string YB_A_MARGE_UNLOCKED_ICON = "Yb_a_marge_unlocked_icon";
	public const string YB_A_MULLET_LOCKED_ICON = "Yb_a_mullet_locked_icon";
	public const string YB_A_MULLET_UNLOCKED_ICON = "Yb_a_mullet_unlocked_icon";
	public const string YB_A_PIXIE_LOCKED_ICON = "Yb_a_pixie_locked_icon";
	public const string YB_A_PIXIE_UNLOCKED_ICON = "Yb_a_pixie_unlocked_icon";
	public const string YB_A_PLAYMOBILE_LOCKED_ICON = "Yb_a_playmobile_locked_icon";
	public const string YB_A_PLAYMOBILE_UNLOCKED_ICON = "Yb_a_playmobile_unlocked_icon";
	public const string YB_A_POMPADOUR_LOCKED_ICON = "Yb_a_pompadour_locked_icon";
	public const string YB_A_POMPADOUR_UNLOCKED_ICON = "Yb_a_pompadour_unlocked_icon";
	public const string YB_A_POSH_BLONDE_LOCKED_ICON = "Yb_a_posh_blonde_locked_icon";
	public const string YB_A_POSH_BLONDE_UNLOCKED_ICON = "Yb_a_posh_blonde_unlocked_icon";
	public const string YB_A_PRINCESS_LEIA_LOCKED_ICON = "Yb_a_princess_leia_locked_icon";
	public const string YB_A_PRINCESS_LEIA_UNLOCKED_ICON = "Yb_a_princess_leia_unlocked_icon";
	public const string YB_A_PUNK_GIRL_LOCKED_ICON = "Yb_a_punk_girl_locked_icon";
	public const string YB_A_PUNK_GIRL_UNLOCKED_ICON = "Yb_a_punk_girl_unlocked_icon";
	public const string YB_A_QUINN_LOCKED_ICON = "Yb_a_quinn_locked_icon";
	public const string YB_A_QUINN_UNLOCKED_ICON = "Yb_a_quinn_unlocked_icon";
	public const string YB_A_RAINBOW_LOCKED_ICON = "Yb_a_rainbow_locked_icon";
	public const string YB_A_RAINBOW_UNLOCKED_ICON = "Yb_a_rainbow_unlocked_icon";
	public const string YB_A_RASTE_LOCKED_ICON = "Yb_a_raste_locked_icon";
	public const string YB_A_RASTE_UNLOCKED_ICON = "Yb_a_raste_unlocked_icon";
	public const string YB_A_ROLLS_LOCKED_ICON = "Yb_a_rolls_locked_icon";
	public const string YB_A_ROLLS_UNLOCKED_ICON = "Yb_a_rolls_unlocked_icon";
	public const string YB_A_SIA_LOCKED_ICON = "Yb_a_sia_locked_icon";
	public const string YB_A_SIA_UNLOCKED_ICON = "Yb_a_sia_unlocked_icon";
	public const string YB_A_SNOOP_LOCKED_ICON = "Yb_a_snoop_locked_icon";
	public const string YB_A_SNOOP_UNLOCKED_ICON = "Yb_a_snoop_unlocked_icon";
	public const string YB_A_SPIKED_LOCKED_ICON = "Yb_a_spiked_locked_icon";
	public const string YB_A_SPIKED_UNLOCKED_ICON = "Yb_a_spiked_unlocked_icon";
	public const string YB_A_THE_FRO_LOCKED_ICON = "Yb_a_the_fro_locked_icon";
	public const string YB_A_THE_FRO_UNLOCKED_ICON = "Yb_a_the_fro_unlocked_icon";
	public const string YB_A_TMOHAWK_LOCKED_ICON = "Yb_a_tmohawk_locked_icon";
	public const string YB_A_TMOHAWK_UNLOCKED_ICON = "Yb_a_tmohawk_unlocked_icon";
	/// <summary>
	/// The p entries also differ from the default layer names: "edna" against DameEdna, "latina"
	/// against LatinaChick and "skater_dude" against SkaterDude. "thug" has no layer constant in
	/// this class.
	/// </summary>
	public const string YB_P_EDNA_LOCKED_ICON = "Yb_p_edna_locked_icon";
	public const string YB_P_EDNA_UNLOCKED_ICON = "Yb_p_edna_unlocked_icon";
	public const string YB_P_FRECHA_LOCKED_ICON = "Yb_p_frecha_locked_icon";
	public const string YB_P_FRECHA_UNLOCKED_ICON = "Yb_p_frecha_unlocked_icon";
	public const string YB_P_JOKER_LOCKED_ICON = "Yb_p_joker_locked_icon";
	public const string YB_P_JOKER_UNLOCKED_ICON = "Yb_p_joker_unlocked_icon";
	public const string YB_P_LATINA_LOCKED_ICON = "Yb_p_latina_locked_icon";
	public const string YB_P_LATINA_UNLOCKED_ICON = "Yb_p_latina_unlocked_icon";
	public const string YB_P_MAUI_LOCKED_ICON = "Yb_p_maui_locked_icon";
	public const string YB_P_MAUI_UNLOCKED_ICON = "Yb_p_maui_unlocked_icon";
	public const string YB_P_MELISSA_LOCKED_ICON = "Yb_p_melissa_locked_icon";
	public const string YB_P_MELISSA_UNLOCKED_ICON = "Yb_p_melissa_unlocked_icon";
	/// <summary>
	/// posh_blonde appears under both "Yb_a_" and "Yb_p_", and the prefixes keep all four of its
	/// values distinct.
	/// </summary>
	public const string YB_P_POSH_BLONDE_LOCKED_ICON = "Yb_p_posh_blonde_locked_icon";
	public const string YB_P_POSH_BLONDE_UNLOCKED_ICON = "Yb_p_posh_blonde_unlocked_icon";
	public const string YB_P_RILA_LOCKED_ICON = "Yb_p_rila_locked_icon";
	public const string YB_P_RILA_UNLOCKED_ICON = "Yb_p_rila_unlocked_icon";
	public const string YB_P_RONALDINHO_LOCKED_ICON = "Yb_p_ronaldinho_locked_icon";
	public const string YB_P_RONALDINHO_UNLOCKED_ICON = "Yb_p_ronaldinho_unlocked_icon";
	public const string YB_P_SCHOOLGIRL_LOCKED_ICON = "Yb_p_schoolgirl_locked_icon";
	public const string YB_P_SCHOOLGIRL_UNLOCKED_ICON = "Yb_p_schoolgirl_unlocked_icon";
	public const string YB_P_SKATER_DUDE_LOCKED_ICON = "Yb_p_skater_dude_locked_icon";
	public const string YB_P_SKATER_DUDE_UNLOCKED_ICON = "Yb_p_skater_dude_unlocked_icon";
	public const string YB_P_THUG_LOCKED_ICON = "Yb_p_thug_locked_icon";
	public const string YB_P_THUG_UNLOCKED_ICON = "Yb_p_thug_unlocked_icon";
	/// <summary>
	/// Apart from punk_girl, which also appears under "Yb_a_", the style words in the w entries
	/// match no hairstyle layer constant in this class. They still follow the same locked/unlocked
	/// pattern.
	/// </summary>
	public const string YB_W_ANA_WINTOUR_LOCKED_ICON = "Yb_w_ana_wintour_locked_icon";
	public const string YB_W_ANA_WINTOUR_UNLOCKED_ICON = "Yb_w_ana_wintour_unlocked_icon";
	public const string YB_W_HEADCUSTOMER_LOCKED_ICON = "Yb_w_headcustomer_locked_icon";
	public const string YB_W_HEADCUSTOMER_UNLOCKED_ICON = "Yb_w_headcustomer_unlocked_icon";
	public const string YB_W_JASON_BACKE_LOCKED_ICON = "Yb_w_jason_backe_locked_icon";
	public const string YB_W_JASON_BACKE_UNLOCKED_ICON = "Yb_w_jason_backe_unlocked_icon";
	public const string YB_W_KIM_LOCKED_ICON = "Yb_w_kim_locked_icon";
	public const string YB_W_KIM_UNLOCKED_ICON = "Yb_w_kim_unlocked_icon";
	public const string YB_W_MARC_LOCKED_ICON = "Yb_w_marc_locked_icon";
	public const string YB_W_MARC_UNLOCKED_ICON = "Yb_w_marc_unlocked_icon";
	public const string YB_W_PUNK_GIRL_LOCKED_ICON = "Yb_w_punk_girl_locked_icon";
	public const string YB_W_PUNK_GIRL_UNLOCKED_ICON = "Yb_w_punk_girl_unlocked_icon";
	public const string YB_W_RAMIRO_LOCKED_ICON = "Yb_w_ramiro_locked_icon";
	public const string YB_W_RAMIRO_UNLOCKED_ICON = "Yb_w_ramiro_unlocked_icon";
	public const string YB_W_REZA_FARAHAM_LOCKED_ICON = "Yb_w_reza_faraham_locked_icon";
	public const string YB_W_REZA_FARAHAM_UNLOCKED_ICON = "Yb_w_reza_faraham_unlocked_icon";
	public const string YB_W_RIHANA_LOCKED_ICON = "Yb_w_rihana_locked_icon";
	public const string YB_W_RIHANA_UNLOCKED_ICON = "Yb_w_rihana_unlocked_icon";
	public const string YB_W_TATTOO_GUY_LOCKED_ICON = "Yb_w_tattoo_guy_locked_icon";
	public const string YB_W_TATTOO_GUY_UNLOCKED_ICON = "Yb_w_tattoo_guy_unlocked_icon";
	public const string YB_W_TED_LOCKED_ICON = "Yb_w_ted_locked_icon";
	/// <summary>
	/// This is the last locked/unlocked pair. Nothing in the class checks that each locked value
	/// has an unlocked partner, so adding a style means adding both values by hand.
	/// </summary>
	public const string YB_W_TED_UNLOCKED_ICON = "Yb_w_ted_unlocked_icon";
}
