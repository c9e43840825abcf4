/*
 * Default user loader typed to LobbyOtherMenus, with no overrides of its own.
 */
using UnityEngine;

public class LoadJsons_LobbyOtherMenus : ILoadJsonUserDefault<LobbyOtherMenus>{
}
