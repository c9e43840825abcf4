using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The catalog of the other menu: its row opens the catalog top, and the character catalog
	/// lists the sub pilots of the master table that the player owns (the user data of the login),
	/// with the chosen one in its detail window.
	/// </summary>
	public class CatalogTests : EngineTest
	{
		public override void Dispose()
		{
			Screens.Cleanup();
			base.Dispose();
		}

		[Fact]
		public void TheCatalogRowOpensTheCatalogAndBackReturnsToTheOtherMenu()
		{
			using (var server = new GameServer())
			{
				Assert.True(Screens.Other(server));
				Screens.Click("Lobby_Other/catalog");
				Assert.True(RunUntil(() => Screens.Active(typeof(LLState_Lobby_OtherCatalog)) && !Screens.Active(typeof(LLState_Lobby_Other))));
				Assert.True(LobbyFooterController.IsFooterBackAndHomeOnly());

				LobbyParts.Send("APEvent_Lobby", "OnSelect_Back");
				Assert.True(RunUntil(() => Screens.Active(typeof(LLState_Lobby_Other)) && !Screens.Active(typeof(LLState_Lobby_OtherCatalog))));
				Assert.False(LobbyFooterController.IsFooterBackAndHomeOnly());
			}
		}

		const string Pilots = "[{\"index\":\"1\",\"name\":\"Aki\",\"name_eng\":\"AKI\",\"job\":\"pilot\",\"age\":\"17\",\"sex\":\"f\",\"discription\":\"first\"}," +
			"{\"index\":\"2\",\"name\":\"Ben\",\"name_eng\":\"BEN\",\"job\":\"pilot\",\"age\":\"18\",\"sex\":\"m\",\"discription\":\"second\"}," +
			"{\"index\":\"3\",\"name\":\"Cal\",\"name_eng\":\"CAL\",\"job\":\"mechanic\",\"age\":\"19\",\"sex\":\"m\",\"discription\":\"third\"}]";

		/// <summary>
		/// The owned sub pilots (3 and 1 of the three; 9 has no master row) in the master table's
		/// order, the first shown in the detail window, and a card's click shows its pilot there.
		/// </summary>
		[Fact]
		public void TheCharacterCatalogListsTheOwnedSubPilotsAndShowsTheChosenOne()
		{
			using (var server = new GameServer())
			{
				Screens.Json("MstSubPilot", Pilots);
				Assert.True(Screens.Other(server, new Dictionary<string, string> {
					{ "GetAllUserDataList", GameServer.Ok("[{\"subPilot\":[{\"index\":\"11\",\"mstId\":3},{\"index\":\"12\",\"mstId\":1},{\"index\":\"13\",\"mstId\":9}]}]") } }));
				Screens.Click("Lobby_Other/catalog");
				Assert.True(RunUntil(() => Screens.Active(typeof(LLState_Lobby_OtherCatalog))));

				var screen = CharacterCatalog();
				Assert.True(RunUntil(() => Cards().Length == 2));
				Assert.Equal(new[] { "Aki", "Cal" }, Cards().Select(c => c.m_SubPilot_Join.name));
				Assert.Equal("Aki", Detail(screen, "chara_name"));

				Screens.Click(Cards()[1].gameObject);
				Assert.Equal("Cal", Detail(screen, "chara_name"));
				Assert.Equal("mechanic", Detail(screen, "class/text"));
			}
		}

		/// <summary>
		/// A flick on the character catalog shows the next owned sub pilot, and wraps.
		/// </summary>
		[Fact]
		public void AFlickShowsTheNextOwnedSubPilot()
		{
			using (var server = new GameServer())
			{
				Screens.Json("MstSubPilot", Pilots);
				Assert.True(Screens.Other(server, new Dictionary<string, string> {
					{ "GetAllUserDataList", GameServer.Ok("[{\"subPilot\":[{\"index\":\"11\",\"mstId\":3},{\"index\":\"12\",\"mstId\":1}]}]") } }));
				Screens.Click("Lobby_Other/catalog");
				Assert.True(RunUntil(() => Screens.Active(typeof(LLState_Lobby_OtherCatalog))));

				var screen = CharacterCatalog();
				Assert.True(RunUntil(() => Cards().Length == 2));
				var select = screen.GetComponent<OtherCatalog_CaracterSelect>();
				select.OnFlickLeft();
				Assert.Equal("Cal", Detail(screen, "chara_name"));
				select.OnFlickLeft();
				Assert.Equal("Aki", Detail(screen, "chara_name"));
			}
		}

		/// <summary>
		/// With no sub pilot owned the character catalog still opens, with no card.
		/// </summary>
		[Fact]
		public void TheCharacterCatalogOpensEmptyWhenNoSubPilotIsOwned()
		{
			using (var server = new GameServer())
			{
				Screens.Json("MstSubPilot", Pilots);
				Assert.True(Screens.Other(server, new Dictionary<string, string> { { "GetAllUserDataList", GameServer.Ok("[{\"subPilot\":[]}]") } }));
				Screens.Click("Lobby_Other/catalog");
				Assert.True(RunUntil(() => Screens.Active(typeof(LLState_Lobby_OtherCatalog))));

				var screen = CharacterCatalog();
				Assert.True(RunUntil(() => screen.GetComponent<OtherCatalog_CaracterSelect>().m_CatalogWindow != null));
				Assert.True(screen.GetComponent<OtherCatalog_CaracterSelect>().m_CatalogWindow.activeInHierarchy);
				Assert.Empty(Cards());
			}
		}

		static UICardControllCaracter[] Cards()
		{
			var list = Object.FindObjectsOfType<ListControllerCharacterCatalog>().FirstOrDefault();
			return list ? list.GetComponentsInChildren<UICardControllCaracter>().OrderBy(c => c.transform.parent.name).ToArray() : new UICardControllCaracter[0];
		}

		static string Detail(GameObject screen, string label)
		{
			return screen.GetComponent<OtherCatalog_CaracterSelect>().m_TelmerioDetail_window.FindComponent<UILabel>(label).text;
		}

		/// <summary>
		/// The character catalog of the catalog screen's prefab, its parts handed to it as the
		/// loader hands them (Attach with the part's name): the select view, the detail and catalog
		/// windows, and the list view, card and sort prefabs.
		/// </summary>
		static GameObject CharacterCatalog()
		{
			// The lobby's character manager (an object of the lobby scene), which the screen asks to hide the character.
			SingletonByMonoBehaviour<LobbyCharacterManager>.CreateInstance();
			var screen = LobbyParts.Child(LocationEntityBase<Lobby_OtherCatalog>.getInstance().gameObject, "chara_catalog");
			screen.AddComponent<OtherCatalog_Caracter>();
			screen.AddComponent<OtherCatalog_CaracterSelect>();
			var parts = new Dictionary<string, GameObject>();

			var select = parts["TelmerioSelect"] = LobbyParts.Child(screen, "select");
			LobbyParts.Child(select, "arrow").AddComponent<UIWidget>();
			LobbyParts.Child(select, "main_btn").AddComponent<UIPopupList>();
			LobbyParts.Child(select, "main_btn/popolist_btn");
			parts["TelmerioDetail"] = DetailWindow(LobbyParts.Child(screen, "detail"));
			var catalog = parts["TelmerioCatalog"] = LobbyParts.Child(screen, "catalog");
			catalog.AddComponent<UIPanel>();
			foreach (var area in new[] { "collection_area", "bar_area" }) LobbyParts.Child(catalog, area).AddComponent<UIWidget>();
			LobbyParts.Child(catalog, "chara_detail_window");
			foreach (var button in new[] { "catalog_window/btn_sort", "catalog_window/btn_hoisting" }) LobbyParts.Child(catalog, button);
			parts["prefabTelmerioCatalogDetail"] = DetailWindow(LobbyParts.Child(screen, "catalog_detail"));
			parts["prefabTelmerioCatalogSort"] = LobbyParts.Child(screen, "sort");
			parts["prefabTelmerioCatalogSort"].AddComponent<UIPanel>();
			parts["prefabTelmerioIcon"] = LobbyParts.Child(screen, "icon");
			parts["prefabListView"] = ListView(LobbyParts.Child(screen, "list_view"), "UI_parts_item_icon");

			foreach (var part in parts)
				screen.SendMessage("Attach", new VALVORIASendMessageTelegram { gameObject = part.Value, Parameter = part.Key });
			return screen;
		}

		static GameObject DetailWindow(GameObject parent)
		{
			var window = LobbyParts.Child(parent, "detail_window");
			foreach (var label in new[] { "chara_name", "chara_name_english", "class/text", "age/num", "sex/text", "chara_description" })
				LobbyParts.Child(window, label).AddComponent<UILabel>();
			return parent;
		}

		/// <summary>
		/// The list view prefab of the lab's lists: a dragged grid of cards under its camera, and
		/// the viewport with its camera, scroll bar and touch area.
		/// </summary>
		public static GameObject ListView(GameObject view, string card)
		{
			var drag = LobbyParts.Child(view, "DragRoot");
			var grid = LobbyParts.Child(drag, "Offset/size_grid");
			drag.transform.Find("Offset").gameObject.AddComponent<UIPanel>();
			grid.AddComponent<UIGrid>();
			LobbyParts.Child(grid, card).AddComponent<UIWidget>();
			var dragCamera = LobbyParts.Child(drag, "DragCamera");
			dragCamera.AddComponent<Camera>();
			dragCamera.AddComponent<UICamera>();
			dragCamera.AddComponent<UIDraggableCamera>().rootForBounds = grid.transform;
			LobbyParts.Child(drag, "Offset/remove_btn").AddComponent<UIButton>();
			var viewRoot = LobbyParts.Child(view, "ViewRoot");
			LobbyParts.Child(viewRoot, "viewport").AddComponent<UIPanel>();
			var viewCamera = LobbyParts.Child(viewRoot, "ViewCamera");
			viewCamera.AddComponent<Camera>();
			viewCamera.AddComponent<UIDragCamera>();
			LobbyParts.Child(viewRoot, "viewport/Scroll Bar").AddComponent<UIScrollBar>();
			foreach (var bar in new[] { "Background", "Foreground" }) LobbyParts.Child(viewRoot, "viewport/Scroll Bar/" + bar).AddComponent<UISprite>();
			var area = LobbyParts.Child(viewRoot, "area");
			area.AddComponent<UIWidget>();
			area.AddComponent<BoxCollider>();
			return view;
		}
	}
}
