/// <summary>
/// Build settings. This is the release build: purchases go through billing and no debug menu.
/// </summary>
public static class Property {
	public const bool release = true;
	public static int LanguageIndex = 0;
	public static string BundleIdentifier = "jp.example.cutdish";
}
