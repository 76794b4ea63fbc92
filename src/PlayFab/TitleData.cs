/*
 * Turns a title data dictionary of JSON strings into typed configuration. Parse deserializes each
 * known key into its field and keeps the dictionary. LoadVariants, called later, reads the same
 * keys with the configVariant suffix and overwrites the fields it finds. A missing key leaves its
 * field unchanged and logs an error through CheckKey. TitleInternalData parses three internal keys
 * and requires every one of them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace PlayFab
{
	public class TitleData
	{
		public Configuration configuration;
		public GameModeConfig[] gameModes;
		public LeagueDefinition[] leagues;
		public AIConfiguration aiConfig;
		public AIPlayerNameTable playerNames;
		public ServerBuilds serverBuilds;
		public ABTest[] abTests;
		public LocationEntry[] locations;
		public DefaultSettings defaults;
		public AIProfile[] aiRings;
		public MainMenuConfig mainMenuConfig;

		/// <summary>
		/// Raw map from key to JSON, kept after Parse so LoadVariants can look up the suffixed
		/// keys.
		/// </summary>
		Dictionary<string, string> data;

		/// <summary>
		/// Private, so instances come only from Parse, which always sets data before LoadVariants
		/// can read it.
		/// </summary>
		TitleData()
		{

		}

		/// <summary>
		/// A present key whose value is not valid JSON for its type makes Json.NET throw, and no
		/// TitleData is returned.
		/// </summary>
		public static TitleData Parse(Dictionary<string,string> data)
		{
			var titleData = new TitleData();
			titleData.data = data;

			// Each block runs on its own. A missing key logs an error and leaves that field null,
			// so callers must allow for any field being null.
			if (CheckKey("configuration", data)) {
				titleData.configuration = JsonConvert.DeserializeObject<Configuration>(data["configuration"]);
			}
			if (CheckKey("gameModes", data)) {
				titleData.gameModes = JsonConvert.DeserializeObject<GameModeConfig[]>(data["gameModes"]);
			}
			if (CheckKey("leagues", data)) {
				titleData.leagues = JsonConvert.DeserializeObject<LeagueDefinition[]>(data["leagues"]);
			}
			if (CheckKey("aiConfig", data)) {
				titleData.aiConfig = JsonConvert.DeserializeObject<AIConfiguration>(data["aiConfig"]);
			}
			if (CheckKey("playerNames", data)) {
				titleData.playerNames = JsonConvert.DeserializeObject<AIPlayerNameTable>(data["playerNames"]);
			}
			if (CheckKey("serverBuilds", data)) {
				titleData.serverBuilds = JsonConvert.DeserializeObject<ServerBuilds>(data["serverBuilds"]);
			}
			if (CheckKey("abTests", data)) {
				titleData.abTests = JsonConvert.DeserializeObject<ABTest[]>(data["abTests"]);
			}
			if (CheckKey("mainMenuConfig", data)) {
				titleData.mainMenuConfig = JsonConvert.DeserializeObject<MainMenuConfig>(data["mainMenuConfig"]);
			}
			if (CheckKey("locations", data)) {
				titleData.locations = JsonConvert.DeserializeObject<LocationEntry[]>(data["locations"]);
			}
			if (CheckKey("aiRings", data)) {
				titleData.aiRings = JsonConvert.DeserializeObject<AIProfile[]>(data["aiRings"]);
			}
			if (CheckKey("defaults", data)) {
				titleData.defaults = JsonConvert.DeserializeObject<DefaultSettings>(data["defaults"]);
			}



			return titleData;
		}

		/// <summary>
		/// Missing keys are logged but not thrown, so a gap in title data shows up only in the log.
		/// </summary>
		private static bool CheckKey (string key, Dictionary<string, string> data) {
			if (data.ContainsKey (key))
			{
				return true;
			}

			Debug.LogErrorFormat ("Title Data missing key '{0}'", key);
			return false;
		}

		/// <summary>
		/// Must run after Parse, because it reads the stored data dictionary. abTests and defaults
		/// have no variant lookup and keep their values from Parse.
		/// </summary>
		public void LoadVariants () {
			// The variant string is appended to each base key. For example, variant "B" makes
			// configuration come from "configurationB".
			string variant = ABTestManager.configVariant();

			// A field whose suffixed key is absent keeps its value from Parse, but CheckKey still
			// logs an error for that key.
			if (CheckKey ("configuration" + variant, data)) {
				configuration = JsonConvert.DeserializeObject<Configuration> (data ["configuration" + variant]);
			}
			if (CheckKey ("gameModes" + variant, data)) {
				gameModes = JsonConvert.DeserializeObject<GameModeConfig[]> (data ["gameModes" + variant]);
			}
			if (CheckKey ("leagues" + variant, data)) {
				leagues = JsonConvert.DeserializeObject<LeagueDefinition[]> (data ["leagues" + variant]);
			}
			if (CheckKey ("aiConfig" + variant, data)) {
				aiConfig = JsonConvert.DeserializeObject<AIConfiguration> (data ["aiConfig" + variant]);
			}
			if (CheckKey ("playerNames" + variant, data)) {
				playerNames = JsonConvert.DeserializeObject<AIPlayerNameTable> (data ["playerNames" + variant]);
			}
			if (CheckKey ("serverBuilds" + variant, data)) {
				serverBuilds = JsonConvert.DeserializeObject<ServerBuilds> (data ["serverBuilds" + variant]);
			}
			if (CheckKey ("mainMenuConfig" + variant, data)) {
				mainMenuConfig = JsonConvert.DeserializeObject<MainMenuConfig> (data ["mainMenuConfig" + variant]);
			}
			if (CheckKey ("locations" + variant, data)) {
				locations = JsonConvert.DeserializeObject<LocationEntry[]> (data ["locations" + variant]);
			}
			if (CheckKey ("aiRings" + variant, data)) {
				aiRings = JsonConvert.DeserializeObject<AIProfile[]> (data ["aiRings" + variant]);
			}
		}
	}

	public class TitleInternalData
	{
		public AIPlayerNameTable playerNames;
		public ServerConfig serverConfig;
		public AIPlayerIDTable aiPlayerIds;

		public static TitleInternalData Parse(Dictionary<string, string> data)
		{
			// Unlike TitleData.Parse, keys are read directly, so a missing playerNames,
			// serverConfig or aiPlayerIds throws KeyNotFoundException.
			return new TitleInternalData()
			{
				playerNames = JsonConvert.DeserializeObject<AIPlayerNameTable>(data["playerNames"]),
				serverConfig = JsonConvert.DeserializeObject<ServerConfig>(data["serverConfig"]),
				aiPlayerIds = JsonConvert.DeserializeObject<AIPlayerIDTable>(data["aiPlayerIds"]),
			};
		}
	}
}
