/*
 * Maps lobby state class names to footer toggle object names. The map is used to select the footer
 * toggle for a state or to switch colliders on every mapped toggle.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIToggleChanger
{

	private static readonly Dictionary<string, string> lobby_footer_name_list = new Dictionary<string, string>(){
		{"LLState_Lobby_Battle","footer_button_01"},
		{"LLState_Lobby_Shop","footer_button_02"},
		{"LLState_Lobby_MissionList","footer_button_03"},
		{"LLState_Lobby_Home","footer_button_04"},
		{"LLState_Lobby_Gasha","footer_button_05"},
		{"LLState_Lobby_Other","footer_button_06"},
		{"LLState_Lobby_Lab","footer_button_07"},
	};

	/// <summary>
	/// Turns on the first footer toggle whose name matches the mapped name and returns true. An
	/// unknown state, or no matching toggle, returns false and changes nothing.
	/// </summary>
	private static bool ChangeToggle(string key, Dictionary<string,string> object_list){
		bool result = false;

		if (!object_list.ContainsKey (key)) {
			return result;
		}

		foreach(UIToggle toggle in SystemBase<LobbyFooterController>.Instance.FooterToggleList){
			if(toggle.name.Equals(object_list[key])){
				toggle.value = true;
				result = true;
				break;
			}
		}
		return result;
	}
	public static void ChangeLobbyFooterToggle (string state_name){
		ChangeToggle (state_name, lobby_footer_name_list);
	}

	public static bool ChangeLobbyFooterToggleResponse(string state_name){
		return ChangeToggle (state_name, lobby_footer_name_list);
	}

	private static void ChangeToggleCollider(bool flag, Dictionary<string,string> object_list){

		foreach( UIToggle toggle in SystemBase<LobbyFooterController>.Instance.FooterToggleList){
			// Every BoxCollider under a mapped toggle is switched, inactive ones included.
			if(object_list.ContainsValue(toggle.name)){
				BoxCollider[] colliders = toggle.GetComponentsInChildren<BoxCollider>(true);
				foreach(BoxCollider box in colliders){
					box.enabled = flag;
				}
			}
		}
	}

	public static void ChangeColliderLobbyFooterToggle (bool flag){
		ChangeToggleCollider (flag, lobby_footer_name_list);
	}

	public static string GetStateNameToObjectName(string state_name){
		
		if (!lobby_footer_name_list.ContainsKey (state_name)) {
			return null;
		}
		
		return lobby_footer_name_list[state_name];
	}

	public static Dictionary<string,string> GetStateToObjectNameList(){
		// Returns the shared dictionary itself, so a caller's changes alter the mapping every
		// method here uses.
		return lobby_footer_name_list;
	}
}
