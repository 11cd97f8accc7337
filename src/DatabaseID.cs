/// <summary>
/// Holds compile-time string keys in one place so that callers share a single spelling of each. Two
/// numbered groups repeat the same three-key pattern, with suffixes _txt, _desc and _int, so a
/// third group would follow it. One constant's value equals its own name.
/// </summary>
public class DatabaseID
{

	public const string UI_CHARACTER_IMAGE_SCROLL = "imageScroll";
	
	public const string UI_CHARACTER_NAME = "title";
	
	public const string UI_CHARACTER_IMAGE = "imageBig";

	public const string UI_CHARACTER_DESCRIPTION = "description";

	public const string UI_CHARACTER_EFFECT_1_TEXT = "effect_1_txt";
	
	public const string UI_CHARACTER_EFFECT_1_DESCRIPTION = "effect_1_desc";
	
	public const string UI_CHARACTER_EFFECT_1_VALUE = "effect_1_int";
	
	public const string UI_CHARACTER_EFFECT_2_TEXT = "effect_2_txt";	
	
	public const string UI_CHARACTER_EFFECT_2_DESCRIPTION = "effect_2_desc";	
	
	public const string UI_CHARACTER_EFFECT_2_VALUE = "effect_2_int";	
	
	public const string UI_PACK_ITEM_THUMB = "packImage";													
	public const string GAME_ALREADY_STARTED = "GAME_ALREADY_STARTED";

}
