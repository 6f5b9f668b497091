/*
 * Loads one text asset of key=value lines into a lookup keyed by ResourceKey, choosing French when
 * the system language is French and English otherwise, and serves strings from it through
 * GetString.
 */
using UnityEngine;
using System.Collections.Generic;

public class Localization : MonoBehaviour {
	
	public TextAsset englishStrings;
	public TextAsset frenchStrings;
	
	public enum ResourceKey {
		Loading,
		DifficultyLevel,
		EasyLevel,
		MediumLevel,
		HardLevel,
		DragToArm,
		Ready,
		EquipSurvivors,
		ArmHelp,
		Gym,
		Alley,
		PostOffice,
		Warehouse,
		Railyard,
		PowerPlant,
		Intersection,
		Store,
		Attic,
		Basement,
		PickLocation,
		PickLocationHelp,
		PrepareDefenses,
		PrepareDefensesHelp,
		SurvivedFirstNight,
		NightsRemainingUntilRescue,
		NightsSurvived,
		ZombiesKilled,
		Prepare,
		Search,
		SearchHelp,
		Searching,
		YouFound,
		RighteousBeefJerky,
		AGenericCola,
		PackOfCho,
		EnergyDrink,
		HairCare,
		Veggies,
		Chocolate,
		OK,
		Done,
		ResumeGame,
		NewGame,
		Help,
		WonEasy,
		WonMedium,
		WonHard,
		PlayAgain,
		FoundNothing,
		Hour,
		Hours,
		None,
		OnlyOneMoreNight,
	}
	
	private Dictionary<ResourceKey, string> strings = new Dictionary<ResourceKey, string>();
	public SystemLanguage language;
	
	private void Start() {

		language = Application.systemLanguage;
		if (language == SystemLanguage.French) {
			LoadStrings(frenchStrings);
		}
		else {
			// assume default of English
			LoadStrings(englishStrings);
			// Any non-French system language is recorded as English, so language matches the
			// strings actually loaded.
			language = SystemLanguage.English;
		}
	}

	/// <summary>
	/// Reads the dictionary filled in Start, so a key missing from the loaded file throws
	/// KeyNotFoundException.
	/// </summary>
	public string GetString(ResourceKey key)  {
		return strings[key];
	}
	
	private void LoadStrings(TextAsset asset) {
		string s = asset.text;
		// Split on '\r' and '\n' alike, so a CRLF file and blank lines leave no empty lines.
		string[] lines = s.Split(new char[] {'\r', '\n'} ,System.StringSplitOptions.RemoveEmptyEntries);
		foreach (string line in lines) {
			string[] keyValueArray = line.Split(new char[] {'='}, System.StringSplitOptions.RemoveEmptyEntries);
			// The text before the first '=' must name a ResourceKey exactly or Enum.Parse throws;
			// the value is the part after it, up to any further '='.
			ResourceKey key = (ResourceKey) System.Enum.Parse(typeof(ResourceKey), keyValueArray[0]);
			string value = keyValueArray[1];
			// A literal backslash-n in the file becomes a real line break, and a repeated key
			// keeps its last value.
			value = value.Replace("\\n", "\n");
			strings[key] = value;
		}
	}
}
