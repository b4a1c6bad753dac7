/*
 * Loads the tips table and the language setting lazily on the first TipsData call, then looks up
 * strings by id in the column named after the current language.
 */
using System.Collections.Generic;

public class CfgData {
    static DataTable _TipsData = null;
    public static DataTable TipsData() {
        if (_TipsData == null) {
            _TipsData = DataManager.GetData("TipsData");
            lang_data = ConfigManager.GetData("LanguageSet");
            // lan stays "English" until TipsData first runs, so GetLan called earlier returns that
            // default.
            lan = lang_data["language"].GetString();
        }
        return _TipsData;
    }

    private static Dictionary<string, SingleField> lang_data = new Dictionary<string, SingleField>();
    private static string lan = "English";

    public static string GetLan() {
        return lan;
    }

    public static void SetLan(string UILan) {
        // Only saves the choice to the player model; lan is not changed here.
        PlayerModel.GetInstence().SaveInfoString("UILanguage", UILan);
    }

    public static string GetLanString(string id) {
        SingleData Lan = CfgData.TipsData().GetLineFromKey(id);
        return Lan.GetString(CfgData.lan);
    }
}
