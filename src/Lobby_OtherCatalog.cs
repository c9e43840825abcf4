/*
 * Each time it is enabled, switches the shared 3D lobby background to home.
 */
using UnityEngine;
public class Lobby_OtherCatalog : Lobby_Basic<Lobby_OtherCatalog> {
	public void OnEnable(){
		SingletonByMonoBehaviour<LobbyBackGround3D>.Instance.ChangeLocation (LocationKind.home);
	}
}
