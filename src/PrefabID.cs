/// <summary>
/// Gathers compile-time string constants so that callers share one spelling of each value instead
/// of repeating literals. Every identifier is its value written in upper case, so a value can be
/// found from its constant's name. The values keep mixed case, which the identifiers lose, so any
/// exact-match comparison depends on the value's casing being kept when a value is edited. The
/// constants fall into prefix families: UI_Item_, Client_default_hairstyle_, Hairstyle_ with a
/// _final suffix, and outfit_ct4_ split into female and male. The two outfit lists do not match one
/// for one: the female list has a ct4 ninja entry, while the male ninja entry is outfit_male_ninja,
/// without ct4.
/// </summary>
public class PrefabID
{

	public const string UI_ITEM_CHARACTER = "UI_Item_Character";
	public const string UI_ITEM_COINDOUBLER = "UI_Item_CoinDoubler";
	public const string UI_ITEM_COINS = "UI_Item_Coins";
	public const string UI_ITEM_FBFRIEND = "UI_Item_FBFriend";
	public const string UI_ITEM_GOAL = "UI_Item_Goal";
	public const string UI_ITEM_REMOVEADS = "UI_Item_RemoveAds";
	public const string UI_ITEM_REWARD_VIDEO = "UI_Item_Reward_Video";
	public const string UI_ITEM_SPECIAL_FULL_PACK = "UI_Item_Special_Full_Pack";
	public const string UI_ITEM_SPECIAL_SEMI_PACK = "UI_Item_Special_Semi_Pack";
	public const string UI_ITEM_SPECIAL_SIMPLE_PACK = "UI_Item_Special_Simple_Pack";
	public const string UI_ITEM_SPECIAL_SINGLE = "UI_Item_Special_Single";
	public const string UI_ITEM_UPGRADE = "UI_Item_Upgrade";
	public const string W = "W";
	public const string CLIENT_DEFAULT_HAIRSTYLE_BLONDE = "Client_default_hairstyle_Blonde";
	public const string CLIENT_DEFAULT_HAIRSTYLE_DAMEEDNA = "Client_default_hairstyle_DameEdna";
	public const string CLIENT_DEFAULT_HAIRSTYLE_FRECHA = "Client_default_hairstyle_Frecha";
	public const string CLIENT_DEFAULT_HAIRSTYLE_LATINA = "Client_default_hairstyle_Latina";
	public const string CLIENT_DEFAULT_HAIRSTYLE_MAUI = "Client_default_hairstyle_Maui";
	public const string CLIENT_DEFAULT_HAIRSTYLE_MELLISA = "Client_default_hairstyle_Mellisa";
	public const string CLIENT_DEFAULT_HAIRSTYLE_RILA = "Client_default_hairstyle_Rila";
	public const string CLIENT_DEFAULT_HAIRSTYLE_RONALDINHO = "Client_default_hairstyle_Ronaldinho";
	public const string CLIENT_DEFAULT_HAIRSTYLE_SCHOOLGIRL = "Client_default_hairstyle_Schoolgirl";
	public const string CLIENT_DEFAULT_HAIRSTYLE_SKATERDUDE = "Client_default_hairstyle_SkaterDude";
	public const string CLIENT_DEFAULT_HAIRSTYLE_THEJOKER = "Client_default_hairstyle_TheJoker";
	public const string DOG = "Dog";
	public const string HAIRSTYLE_BOB_FINAL = "Hairstyle_Bob_final";
	public const string HAIRSTYLE_BRAIDS_FINAL = "Hairstyle_Braids_final";
	public const string HAIRSTYLE_CRUELLA_FINAL = "Hairstyle_Cruella_final";
	public const string HAIRSTYLE_DIANA_FINAL = "Hairstyle_Diana_final";
	public const string HAIRSTYLE_ELSA_FINAL = "Hairstyle_Elsa_final";
	public const string HAIRSTYLE_FLAT_TOP_FINAL = "Hairstyle_Flat_top_final";
	public const string HAIRSTYLE_GLAM_FINAL = "Hairstyle_Glam_final";
	public const string HAIRSTYLE_HALF_SHAVED_FINAL = "Hairstyle_Half_shaved_final";
	public const string HAIRSTYLE_JASMINE_FINAL = "Hairstyle_Jasmine_final";
	public const string HAIRSTYLE_MARGE_FINAL = "Hairstyle_Marge_final";
	public const string HAIRSTYLE_MULLET_FINAL = "Hairstyle_Mullet_final";
	public const string HAIRSTYLE_PIXIE_FINAL = "Hairstyle_Pixie_final";
	public const string HAIRSTYLE_PLAYMOBIL_FINAL = "Hairstyle_Playmobil_final";
	public const string HAIRSTYLE_PRINCESS_LEIA_FINAL = "Hairstyle_Princess_Leia_final";
	public const string HAIRSTYLE_PUNK_FINAL = "Hairstyle_Punk_final";
	public const string HAIRSTYLE_QUINN_FINAL = "Hairstyle_Quinn_final";
	public const string HAIRSTYLE_RAINBOW_FINAL = "Hairstyle_Rainbow_final";
	public const string HAIRSTYLE_RASTA_FINAL = "Hairstyle_Rasta_final";
	public const string HAIRSTYLE_ROLLS_FINAL = "Hairstyle_Rolls_final";
	public const string HAIRSTYLE_SIA_FINAL = "Hairstyle_Sia_final";
	public const string HAIRSTYLE_SPIKES_FINAL = "Hairstyle_Spikes_final";
	public const string HAIRSTYLE_THE_FRO_FINAL = "Hairstyle_The_Fro_final";
	public const string HAIRSTYLE_THE_POMPADOUR_FINAL = "Hairstyle_The_Pompadour_final";
	public const string HAIRSTYLE_THE_SNOOP_FINAL = "Hairstyle_The_snoop_final";
	public const string HAIRSTYLE_T_MOHAWK_FINAL = "Hairstyle_T_Mohawk_final";
	public const string HERO_FEMALE = "Hero_Female";
	public const string HERO_MALE = "Hero_Male";
	public const string OUTFIT_CT4_FEMALE_CLASSY_UNIFORM = "outfit_ct4_female_classy_uniform";
	public const string OUTFIT_CT4_FEMALE_ELVIS = "outfit_ct4_female_elvis";
	public const string OUTFIT_CT4_FEMALE_FAT_BURNER = "outfit_ct4_female_fat_burner";
	public const string OUTFIT_CT4_FEMALE_GOLD_DIGGER = "outfit_ct4_female_gold_digger";
	public const string OUTFIT_CT4_FEMALE_HIGH_CLASS = "outfit_ct4_female_high_class";
	public const string OUTFIT_CT4_FEMALE_NINJA = "outfit_ct4_female_ninja";
	public const string OUTFIT_CT4_FEMALE_OLDS_COOL = "outfit_ct4_female_olds_cool";
	public const string OUTFIT_CT4_FEMALE_PARTY_ANIMAL = "outfit_ct4_female_party_animal";
	public const string OUTFIT_CT4_FEMALE_STAR_WARS = "outfit_ct4_female_star_wars";
	public const string OUTFIT_CT4_MALE_CLASSY_UNIFORM = "outfit_ct4_male_classy_uniform";
	public const string OUTFIT_CT4_MALE_ELVIS = "outfit_ct4_male_elvis";
	public const string OUTFIT_CT4_MALE_FAT_BURNER = "outfit_ct4_male_fat_burner";
	public const string OUTFIT_CT4_MALE_GOLD_DIGGER = "outfit_ct4_male_gold_digger";
	public const string OUTFIT_CT4_MALE_HIGH_CLASS = "outfit_ct4_male_high_class";
	public const string OUTFIT_CT4_MALE_OLDS_COOL = "outfit_ct4_male_olds_cool";
	public const string OUTFIT_CT4_MALE_PARTY_ANIMAL = "outfit_ct4_male_party_animal";
	public const string OUTFIT_CT4_MALE_STAR_WARS = "outfit_ct4_male_star_wars";
	public const string OUTFIT_MALE_NINJA = "outfit_male_ninja";
	public const string PATRON_EMOTICON_STATE = "Patron_Emoticon_State";
	public const string SLEEPMODEDRYER = "SleepModeDryer";
	public const string TAXI = "Taxi";
	public const string UI_LEVEL_OBJECTIVE = "UI_Level_Objective";

}
