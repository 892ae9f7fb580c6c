using System;
#if UNITY_5_3 || UNITY_5_3_OR_NEWER
using UnityEngine.SceneManagement;
#endif

namespace I2.Loc
{
	#region Interfaces 

    public interface ILocalizationParamsManager
    {
        string GetParameterValue( string Param);
    }

    public interface IResourceManager_Bundles
    {
        T LoadFromBundle<T>(string path) where T : UnityEngine.Object;
    }
    #endregion

    public enum TranslationFlag : byte
    {
        AutoTranslated_Normal = 1,
        AutoTranslated_Touch = 2,
        AutoTranslated_All = 255
    }

    public struct TranslationQuery
    {
        public string Text;
        public string LanguageCode;
        public string[] TargetLanguagesCode;
        public string[] Results;
    }

    public enum eLanguageDataFlags
    {
        DISABLED = 1,
        KEEP_LOADED = 2,
        NOT_LOADED = 4
    }

    public enum ePluralType
    {
        Zero,
        One,
        Two,
        Few,
        Many,
        Plural
    }

    public enum eSpreadsheetUpdateMode
    {
        None,
        Replace,
        Merge,
        AddNewTerms
    }

    public enum eTransTag_Input
    {
        Any,
        PC,
        Touch,
        VR,
        XBox,
        PS4,
        Controller
    }
}
