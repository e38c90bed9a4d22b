/*
 * Serves localized text from an inspector array of entries, each holding an ID and up to four
 * language variants. Initialization indexes the entries by ID, and GetString returns the variant
 * for the current language index.
 */
using UnityEngine;
using System ;

public class GameString : EL_Singleton<GameString> {
	
	
	
	[Serializable]
	public class LocalStrings : EL_IDMapValue<string>, IComparable<LocalStrings>
	{
		public  string ID;
		public	string[] Strings = new string[4];
		
		//constructor
		public LocalStrings()
		{
			ID = string.Empty;
			for (int i = 0; i < 4; i++)
				Strings[i] = string.Empty;
		}
		
		public string GetID()
		{ return ID; }
		
		// IComparable<LocalStrings>
		public  int CompareTo(LocalStrings other)
		{ return ID.CompareTo(other.ID); }
		
	}
	
	static LocalStrings[] sStrings = null;
	
	public float[]	characterSpacings;
	public float[]	lineSpacings;
	public LocalStrings[] Strings;
	
	static EL_IDMap<string, LocalStrings> sStringMap;
	
	static int	sIndex;
	
	public static void SetIndex(int iIndex)
	{ sIndex = iIndex; }
	public static int  GetIndex()
	{ return sIndex; }
	
	public static string GetString(string iID)
	{
		// Unknown IDs and language indices past the entry's array both yield an empty string.
		if (!sStringMap.ContainsKey(iID))
			return string.Empty;
		LocalStrings lString = sStringMap[iID];
		if (sIndex >= lString.Strings.Length)
			return string.Empty;		// not found
		else
			return lString.Strings[sIndex].Replace("\\n", "\n").Replace("<BR>", "\n").Replace("<CM>", ",");
		
	}
	protected override void Initialize()
	{
		sStrings = Strings;
		sStringMap = new EL_IDMap<string, LocalStrings>(sStrings, string.Empty);
		sIndex = Property.LanguageIndex;
		enabled = false;		// so the Update() is not called
	}
}
