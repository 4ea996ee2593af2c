/*
 * Loads each two-letter-named text asset under Resources/Languages as JSON into a dictionary keyed
 * by file name. It picks the language from prefs or, when none is stored, from the system
 * language, then sets the skin font to match. Translate looks up a key in the current language's
 * node. Awake fills the dictionary before SetLanguage checks names against it.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class LanguageController : MonoBehaviour {
	
	public string lang;
	public GUISkin gameSkin;
	Dictionary <string, JSONNode> 		allTranslation;
	PrefController 						ppScript;
	public Font[]						fonts;
	
	private int currentFontInd;
	
	void Awake () {
		ppScript=GetComponent<PrefController>();
		JSONtoArray();
		lang = ppScript.GetString("language");
		if(lang==string.Empty){
			SetLanguage();
		}
		SetFont();
	}
	public string SetLanguage(string newLang=""){
		
		// Only an empty argument is matched against the loaded files; an explicit code is stored
		// and used unchecked.
		if (newLang==string.Empty) {
			if(Application.systemLanguage.ToString() != "Unknown" && Application.systemLanguage.ToString() != "English"){
				// The first two letters of the enum name are used, e.g. Chinese gives "ch", mapped
				// to "zh"; French gives "fr" unchanged.
				newLang= Application.systemLanguage.ToString().Substring(0,2).ToLower();
				switch(newLang) {
				case "ch":
					newLang = "zh";
					break;
				case "ja":
					newLang = "jp";
					break;
				case "sp":
					newLang = "es";
					break;
				case "po":
					// Polish starts as Portuguese does.
					newLang = Application.systemLanguage == SystemLanguage.Polish ? "pl" : "pt";
					break;
				case "es":
					// Estonian, not Spanish (Spanish starts with "sp").
					newLang = "et";
					break;
				}
			}
			//Se non c'è una lingua di overflow, full inglese
			bool found=false;
			foreach (KeyValuePair<string, JSONNode> kvp in allTranslation){
				if(kvp.Key.ToString()==newLang)
					found=true;
			}
			// Any code without a loaded file, including one from an unmatched name, falls back to
			// "en".
			if(!found)
				newLang="en";
		}
		
		lang=newLang;
		SetFont();
		ppScript.SetString("language", newLang);
		return lang;
	}
	
	void SetFont() {
		// zh and jp pick fonts 1 and 2, and every other language picks 0, so fonts needs at least
		// three entries.
		switch(lang) {
		case "zh":
			currentFontInd = 1;
			break;
		case "jp":
			currentFontInd = 2;
			break;
		default:
			currentFontInd = 0;
			break;
		}
		gameSkin.font = CurrentFont();
	}
	
	public Font CurrentFont(){
		return fonts[currentFontInd];
	}
	
	void JSONtoArray(){
		// Creation
		allTranslation=new Dictionary<string, JSONNode>();
		// Chiedo tutte le traduzioni disponibili 
		TextAsset[] languageFiles=Resources.LoadAll<TextAsset>("Languages/");
		//Metto in array le lingue
		foreach (TextAsset file in languageFiles) {
			if (file.name.Length==2) {
				allTranslation.Add(file.name,JSON.Parse(file.text));
			} 
		}
	}
	
	public string Translate(string key){
		// The dictionary indexer throws if lang has no loaded file.
		return allTranslation[lang][key].Value;
	}
}
