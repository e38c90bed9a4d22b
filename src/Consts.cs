/// <summary>
/// Holds game-wide settings as public static fields: ranking type, id and term codes, limits for
/// worlds, stages, level, stamina and coins, three star rates, a heal interval, development and
/// production API endpoints and an app id. None are const or readonly, so any code can reassign
/// them.
/// </summary>
public static class Consts {

	public static int RANKING_TYPE_INCREMENT  =  0;
	public static int RANKING_ID_NORMAL       =  0;
	public static int RANKING_TERM_TOTAL      =  0;

	public static int MAX_WORLDS = 5;
	public static int MAX_STAGES = 110;
	public static int MAX_LV = 11;
	public static int MAX_STAM = 5;
	public static int MAX_COIN = 99999;
	public static float STAR1_RATE = 30f;
	public static float STAR2_RATE = 20f;
	public static float STAR3_RATE = 10f;
	public static int HEAL_INTERVAL = 900000;

	public static string DEVELOPMENT_API_URL = "http://stg.game-api.example/";
	public static string PRODUCTION_API_URL = "http://game-api.example/";
	public static int APP_ID = 9;

	public static int RANKING_TERM_DAILY      =  1;
	public static int RANKING_TERM_WEEKLY     =  2;
	public static int RANKING_MAX_LIMIT       =  999;
	public static int RANKING_MAX_DISP        =  999;
}
