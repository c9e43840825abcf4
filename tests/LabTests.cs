using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The lab (LLState_Lobby_Lab and its screens): a unit's level up (LabTelmerioStreng,
	/// LoadJsons_TuneUpInventoryLevel), a part chosen in the catalog and sold (LabPartsCatalog,
	/// LabPartsDetail, LabEquipParts, LoadJsons_SellEquipment), a part levelled up (LabPartsLevelUp,
	/// LoadJsons_TuneUpEquipmentLevel) and equipped (LoadJsons_EquipInventoryParts), a unit
	/// evolved or given its attachment (LabTelmerioEvolutionList, LabTelmerioAttachmentList,
	/// LoadJsons_EvolveInventory), with the limits the screens check. The screens' prefab parts
	/// are built by the test.
	/// </summary>
	public class LabTests : EngineTest
	{
		public override void Dispose()
		{
			LobbyParts.Cleanup();
			base.Dispose();
		}

		/// <summary>
		/// The owner's unit 100 (master 5) at level, its own maximum 20.
		/// </summary>
		static string Unit(int level)
		{
			return GameServer.Ok("[{\"inventory\":[{\"index\":\"100\",\"mstId\":5,\"userInventoryId\":100,\"level\":" + level + ",\"LevelMax\":20}]}]");
		}

		/// <summary>
		/// Into the lab's level up screen as the player of level 10 (levels up to 15) with
		/// rarePoint, showing unit 100 at level; the unit's levels cost 100 rare points a level.
		/// </summary>
		static LabTelmerioStreng LevelUpScreen(GameServer server, int level, int rarePoint, Dictionary<string, string> replies = null)
		{
			replies = replies ?? new Dictionary<string, string>();
			replies["GetUserData"] = LobbyParts.Profile(",\"level\":10,\"rarePoint\":" + rarePoint);
			replies["GetAllUserDataList"] = Unit(level);
			Parts.Lobby(server, typeof(LLState_Lobby_LabTelmerioLevelUp), replies);
			LobbyParts.Character();
			ILoadJsonUserDefault<MstMonster>.GetInstance().Get("5").level_max = 20;
			for (int lv = 1; lv <= 20; lv++)
				ILoadJsonUserDefault<MstBuildUp>.GetInstance().Add("0_" + lv, new MstBuildUp { index = "0_" + lv, exp = lv * 100 });
			ILoadJsonUserDefault<MstPlayerLevel>.GetInstance().Add("10", new MstPlayerLevel { index = "10", maxLevelCap = 15 });

			var root = LobbyParts.Parts(LocationEntityBase<Lobby_LabTelmerioLevelUp>.getInstance().gameObject, "LabTelmerioStreng");
			LobbyParts.Parts(root, "level_up/point_base/num:UILabel", "detail_window/btn_level_up:UIButton", "detail_window/attribute_icon:UILabel",
				"detail_window/attribute_icon/icon:UISprite", "detail_window/zoid_name:UILabel", "detail_window/Lv./num:UILabel", "detail_window/type_name:UILabel",
				"detail_window/cost/num:UILabel", "detail_window/HP/num:UILabel", "detail_window/EN/num:UILabel", "detail_window/attack/num:UILabel",
				"detail_window/defense/num:UILabel", "detail_window/moving_speed/num:UILabel", "detail_window/search/num:UILabel");
			var screen = root.AddComponent<LabTelmerioStreng>();
			var effect = new GameObject("levelup_effect");
			effect.AddComponent<Animator>();
			screen.SendMessage("Attach", new VALVORIASendMessageTelegram { gameObject = effect, Parameter = "TelmerioLevelUpEffect" });
			// The unit the lobby shows, as the screen takes it on opening.
			screen.JoinData = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.JoinData;
			return screen;
		}

		static UIButton Button(Component screen, string path)
		{
			return screen.transform.Find(path).GetComponent<UIButton>();
		}

		static string[] Calls(GameServer server, string after)
		{
			return server.Requests.Select(r => r.Api).SkipWhile(a => a != after).ToArray();
		}

		[Fact]
		public void LevellingUpSendsTheLevelsToAddAndReadsTheUnitsAndTheProfileAgain()
		{
			using (var server = new GameServer())
			{
				var screen = LevelUpScreen(server, 1, 500, new Dictionary<string, string> { { "TuneUpInventoryLevel", GameServer.Ok("[]") } });
				screen.Level = 3;
				Assert.Equal("200", screen.transform.Find("level_up/point_base/num").GetComponent<UILabel>().text);
				server.Reply("GetAllUserDataList", Unit(3));

				UICamera.Notify(Button(screen, "detail_window/btn_level_up").gameObject, "OnClick", null);
				Assert.True(RunUntil(() => Calls(server, "TuneUpInventoryLevel").Contains("GetAllUserDataList") && Calls(server, "TuneUpInventoryLevel").Contains("GetUserData")));
				var request = server.Requests.Single(r => r.Api == "TuneUpInventoryLevel");
				Assert.Equal(new[] { "100", "2" }, new[] { request.Form["user_inventory_id"], request.Form["add_level"] });
				Assert.True(RunUntil(() => MonsterManager.JoinOfHaving().Single().trn.level == 3));
			}
		}

		/// <summary>
		/// The level up button takes a level above the unit's, below its maximum, that the rare
		/// points pay for (the cost of 1 to 3 is 200).
		/// </summary>
		[Theory]
		[InlineData(1, 3, 200, true)]
		[InlineData(1, 3, 199, false)]
		[InlineData(1, 1, 500, false)]
		[InlineData(20, 21, 500, false)]
		public void TheLevelUpButtonTakesOnlyALevelThatCanBeReachedAndPaidFor(int level, int target, int rarePoint, bool enabled)
		{
			using (var server = new GameServer())
			{
				var screen = LevelUpScreen(server, level, rarePoint);
				screen.Level = target;
				Assert.Equal(enabled, Button(screen, "detail_window/btn_level_up").isEnabled);
				UICamera.Notify(Button(screen, "detail_window/btn_level_up").gameObject, "OnClick", null);
				EngineLoop.Run(1f, true);
				Assert.Equal(enabled, server.Requests.Any(r => r.Api == "TuneUpInventoryLevel"));
			}
		}

		/// <summary>
		/// The lab's level up screen of the unit list (LabTelmerioLevelUp with its LabTelmerioSelect,
		/// the prefab parts handed to it as the loader hands them), its guide of the home tutorial
		/// already cleared: the list is set up, and the unit's detail opened from it stays shown.
		/// </summary>
		[Fact]
		public void WithItsGuideClearedTheLevelUpScreensListIsSetUpAndKeepsTheDetailOpened()
		{
			using (var server = new GameServer())
			{
				Parts.Lobby(server, typeof(LLState_Lobby_LabTelmerioLevelUp), new Dictionary<string, string> {
					{ "GetUserData", LobbyParts.Profile().Replace(".PGuide_Home\"", ".PGuide_Home,.PGuide_Home_tutorial_02\"") }, { "GetAllUserDataList", Unit(1) } });
				LobbyParts.Character();
				var screen = LobbyParts.Parts(LocationEntityBase<Lobby_LabTelmerioLevelUp>.getInstance().gameObject, "LabTelmerioLevelUp");
				var parts = new Dictionary<string, GameObject>();
				parts["TelmerioSelect"] = LobbyParts.Parts(screen, "select", "select/arrow:UIWidget", "select/main_btn:UIPopupList", "select/main_btn/popolist_btn");
				parts["TelmerioDetail"] = LobbyParts.Parts(screen, new[] { "detail", "detail/detail_window/bg", "detail/detail_window/attribute_icon/icon:UISprite" }
					.Concat(new[] { "zoid_name", "type_name", "attribute_icon", "cost/num", "Lv./num", "HP/num", "EN/num", "attack/num", "defense/num", "moving_speed/num", "search/num" }
						.Select(label => "detail/detail_window/" + label + ":UILabel")).ToArray());
				foreach (var part in new[] { "TelmerioCatalog", "TelmerioLevelUp", "TelmerioLevelUpEffect", "prefabListView", "prefabTelmerioIcon", "prefabTelmerioCatalogDetail", "prefabTelmerioCatalogSort" })
					parts[part] = LobbyParts.Parts(screen, part);
				screen.AddComponent<LabTelmerioLevelUp>();
				screen.AddComponent<LabTelmerioSelect>();
				foreach (var part in parts)
					screen.SendMessage("Attach", new VALVORIASendMessageTelegram { gameObject = part.Value, Parameter = part.Key });
				// The list set up: its unit's button to make it the main one shows.
				Assert.True(RunUntil(() => parts["TelmerioSelect"].transform.Find("main_btn").GetComponent<UIPopupList>().value == "-------"));

				LobbyParts.Send("APEvent_Lobby_LabTelmerioLevelUp", "Event_Select_Detail");
				Assert.True(parts["TelmerioDetail"].activeSelf);
				EngineLoop.Run(0.5f, true);
				Assert.True(parts["TelmerioDetail"].activeSelf);
			}
		}

		/// <summary>
		/// Into the lab's parts screen (LLState_Lobby_LabEquip, as the lab's button of handler opens
		/// it) owning part 7 at level of max 10, as a new account at the home tutorial's parts step
		/// if tutorial. The screen's prefab parts are handed to it as the loader hands them (Attach
		/// with the part's name); in the equipment mode the unit's first slot is tapped, which opens
		/// the catalog; the part's card of its catalog is tapped, which shows the part in the detail.
		/// </summary>
		static LabEquipParts PartsScreen(GameServer server, int level, Dictionary<string, string> replies, string handler = "Event_Select_Sale", bool tutorial = false)
		{
			replies["GetAllUserDataList"] = GameServer.Ok("[{\"inventory\":[{\"index\":\"100\",\"mstId\":5,\"userInventoryId\":100,\"level\":1}],"
				+ "\"equipment\":[{\"index\":\"7\",\"id\":70,\"mstId\":7,\"level\":" + level + ",\"LevelMax\":10}]}]");
			if (tutorial)
			{
				// The guide screen holds the lab's guides of the parts step, which show on the way (TouchGuide).
				replies["SetUserAcieveState"] = GameServer.Ok("[]");
				LobbyParts.File("UriOfPrefab/UriOfPrefab_PlayerGuide.xml", TutorialTests.GuideConfigure(".PGuide_Home_tutorial_05", ".PGuide_Home_tutorial_06", ".PGuide_Home_tutorial_07"));
				TutorialTests.PartsStepLobby(server, replies, typeof(LLState_Lobby_Lab));
			}
			else Parts.Lobby(server, typeof(LLState_Lobby_Lab), replies);
			LobbyParts.Character();
			// The loader that the shown unit's model was loaded with.
			SingletonByMonoBehaviour<LobbyCharacterManager>.Instance.ShowChar.gameObject.AddComponent<LobbyCharacterLoader>();
			LobbyParts.Send("APEvent_Lobby_Lab", handler);
			Assert.True(RunUntil(() => LocationEntityBase<Lobby_LabEquip>.getInstance() && LLState_Lobby.isProgressFinishAll()));
			ILoadJsonUserDefault<WeaponStatus>.GetInstance().Add("7", new WeaponStatus { index = "7", Name = "Cannon", DispType = DispType.Bullet, CharaIds = "0" });

			var screen = LobbyParts.Parts(LocationEntityBase<Lobby_LabEquip>.getInstance().gameObject, "LabEquipParts").AddComponent<LabEquipParts>();
			var parts = new Dictionary<string, GameObject>();
			foreach (var part in new[] { "PartsDetail", "PartsLevelUp", "PartsExLevelUp" })
			{
				var go = parts[part] = LobbyParts.Parts(screen.gameObject, part);
				LobbyParts.Parts(go, "detail_window/parts_name:UILabel", "detail_window/Lv_num:UILabel", "detail_window/EX_num:UILabel",
					"detail_window/set_up_icon:UISprite", "detail_window/rarity_icon:UISprite", "detail_window/btn_set:UIButton",
					"detail_window/btn_levelup:UIButton", "detail_window/btn_ex:UIButton", "detail_window/btn_sell:UIButton");
				for (int i = 1; i <= 5; i++)
					LobbyParts.Parts(go, "detail_window/text_0" + i + ":UILabel", "detail_window/text_0" + i + "/num:UILabel", "detail_window/text_0" + i + "/num_up:UILabel");
				go.AddComponent(typeof(Lobby).Assembly.GetType("Lab" + part));
			}
			parts["PartsCatalog"] = Catalog(screen.gameObject);
			new GameObject("IconResManager").AddComponent<IconResManager>();
			parts["ListView"] = CatalogTests.ListView(LobbyParts.Parts(screen.gameObject, "list_view", "list_view/DragRoot/Offset/size_grid/UI_parts_zoid_icon:UIWidget",
				"list_view/DragRoot/Offset/size_grid/UI_parts_item_icon:UIWidget", "list_view/DragRoot/Offset/size_grid/UI_parts_item_icon/icon:UISprite"), "UI_parts_parts_icon");
			parts["PartsSort"] = Sort(screen.gameObject, "parts_sort");
			parts["TelmerioSort"] = Sort(screen.gameObject, "sort");
			parts["LabWeapon"] = LobbyParts.Parts(screen.gameObject, "weapon:LabWeapon", "weapon/detail_window", "weapon/catalog_window");
			// The equipment panels, hidden: only the equipment mode shows them. Each of the unit's
			// three slots is a button with the part's icon, its base colour and its cost.
			parts["LabEquipMent"] = LobbyParts.Parts(screen.gameObject, new[] { "LabEquipMent", "LabEquipMent/info", "LabEquipMent/cost _num:UILabel" }
				.Concat(Enumerable.Range(1, 3).Select(i => "LabEquipMent/icon_select/select_base/select_base_0" + i)
					.SelectMany(slot => new[] { slot + ":UIButton", slot + "/icon:UISprite", slot + "/base_color:UISprite", slot + "/cost_base/Label_num:UILabel" })).ToArray());
			parts["LabEquipMentList"] = LobbyParts.Parts(screen.gameObject, "LabEquipMentList", "LabEquipMentList/detail_window", "LabEquipMentList/catalog_window",
				"LabEquipMentList/btn_zoid_catalog:UIButton", "LabEquipMentList/btn_zoid_color:UIButton");
			foreach (var part in new[] { "LabEquipMent", "LabEquipMentList" })
				parts[part].SetActive(false);
			foreach (var part in new[] { "LevelUpEffect", "ExLevelUpEffect" })
				parts[part] = LobbyParts.Parts(screen.gameObject, part + ":Animator");
			foreach (var part in parts)
				screen.SendMessage("Attach", new VALVORIASendMessageTelegram { gameObject = part.Value, Parameter = part.Key });

			if (handler == "Event_Select_Equip")
			{
				// The slots take a tap once they are set up.
				Assert.True(RunUntil(() => screen.EquipmentSelectParts == 3));
				if (tutorial) TouchGuide();
				UICamera.Notify(parts["LabEquipMent"].transform.Find("icon_select/select_base/select_base_01").gameObject, "OnPress", true);
				if (tutorial) TouchGuide();
			}
			ListControllerEquip list = null;
			Assert.True(RunUntil(() => (list = Object.FindObjectOfType<ListControllerEquip>()) && list.GetComponentsInChildren<UICardControllEquip>().Length > 0));
			var card = list.GetComponentsInChildren<UICardControllEquip>().Single();
			Assert.Equal(70, card.equipJoin.trn.id);
			UICamera.Notify(card.gameObject, "OnClick", null);
			EngineLoop.Step();
			return screen;
		}

		/// <summary>
		/// The touch on the guide shown (of one page), which ends it.
		/// </summary>
		static void TouchGuide()
		{
			Assert.True(RunUntil(() => APEvent_PlayerGuide.mCurrentObj != null && APEvent_PlayerGuide.mCurrentObj.IsViewOfLabel));
			LocationEntityBase<PlayerGuide>.getInstance().Call_NGUI_Touch();
			Assert.True(RunUntil(() => !APEvent_PlayerGuide.IsPlayerGuideExec()));
		}

		/// <summary>
		/// The catalog prefab of the lab's lists: its list's areas, the sort and reverse buttons.
		/// </summary>
		static GameObject Catalog(GameObject screen)
		{
			return LobbyParts.Parts(screen, "catalog", "catalog/catalog_window/collection_area:UIWidget", "catalog/catalog_window/bar_area:UIWidget",
				"catalog/catalog_window/btn_sort:UIButton", "catalog/catalog_window/btn_hoisting:UIButton", "catalog/catalog_window/btn_hoisting/label:UILabel");
		}

		/// <summary>
		/// A sort window prefab: its panel, OK and cancel buttons, and the filter and sort toggles.
		/// </summary>
		static GameObject Sort(GameObject screen, string name)
		{
			return LobbyParts.Parts(screen, new[] { name, name + "/panel:UIPanel", name + "/btn_right:UIButton", name + "/btn_left:UIButton" }
				.Concat(Enumerable.Range(1, 4).Select(i => name + "/popup_window/filter/filter_btn_0" + i + ":UIToggle"))
				.Concat(Enumerable.Range(1, 10).Select(i => name + "/popup_window/sort/filter_btn_" + i.ToString("00") + ":UIToggle")).ToArray());
		}

		static void Click(Component screen, string path)
		{
			UICamera.Notify(screen.transform.Find(path).gameObject, "OnClick", null);
		}

		/// <summary>
		/// A part sold after its confirmation: the sale is shown and the parts and the profile are
		/// read again. An equipped part is refused with its own message, and nothing is read again.
		/// </summary>
		[Theory]
		[InlineData(0, true)]
		[InlineData(200010, false)]
		public void SellingAPartAfterItsConfirmationSendsItsIdAndReadsThePartsAgain(int status, bool sold)
		{
			using (var server = new GameServer())
			{
				var screen = PartsScreen(server, 1, new Dictionary<string, string> { { "SellEquipment", GameServer.Ok(status == 0 ? "[{\"point\":120}]" : "[]", status) } });
				Click(screen, "weapon/detail_window/PartsDetail/detail_window/btn_sell");
				Assert.True(RunUntil(() => GameFlow.DialogShown));
				DialogController.ActionOfYes();
				Assert.True(RunUntil(() => server.Requests.Any(r => r.Api == "SellEquipment") && GameFlow.DialogShown));
				Assert.Equal("7", server.Requests.Single(r => r.Api == "SellEquipment").Form["equip_ids"]);
				EngineLoop.Run(1f, true);
				Assert.Equal(sold, Calls(server, "SellEquipment").Contains("GetAllUserDataList"));
			}
		}

		[Fact]
		public void LevellingUpAPartSendsItAndReadsThePartsAgain()
		{
			using (var server = new GameServer())
			{
				var screen = PartsScreen(server, 1, new Dictionary<string, string> { { "TuneUpEquipmentLevel", GameServer.Ok("[]") } });
				server.Reply("GetAllUserDataList", GameServer.Ok("[{\"equipment\":[{\"index\":\"7\",\"id\":70,\"mstId\":7,\"level\":2,\"LevelMax\":10}]}]"));
				// The level up panel, as the detail's level up button shows it.
				var panel = screen.transform.Find("PartsLevelUp").GetComponent<LabPartsLevelUp>();
				panel.gameObject.SetActive(true);
				panel.CurrentEquip = EquipManager.JoinOfHaving().Single();
				Click(panel, "detail_window/btn_levelup");
				Assert.True(RunUntil(() => Calls(server, "TuneUpEquipmentLevel").Contains("GetAllUserDataList") && Calls(server, "TuneUpEquipmentLevel").Contains("GetUserData")));
				var request = server.Requests.Single(r => r.Api == "TuneUpEquipmentLevel");
				Assert.Equal(new[] { "7", "1" }, new[] { request.Form["equip_id"], request.Form["add_level"] });
				Assert.True(RunUntil(() => EquipManager.JoinOfHaving().Single().trn.level == 2));
			}
		}

		/// <summary>
		/// In the parts upgrade screen the detail's level up button takes a part below its maximum.
		/// </summary>
		[Theory]
		[InlineData(9, true)]
		[InlineData(10, false)]
		public void OnlyAPartBelowItsMaximumCanBeLevelledUp(int level, bool enabled)
		{
			using (var server = new GameServer())
			{
				var screen = PartsScreen(server, level, new Dictionary<string, string>(), "Event_Select_PartsUpgrade");
				Assert.Equal(enabled, Button(screen, "weapon/detail_window/PartsDetail/detail_window/btn_levelup").isEnabled);
			}
		}

		/// <summary>
		/// A part put in a slot of the shown unit, as the parts screen hands it to the lobby's
		/// character manager: the unit's slot takes it and the server is told the unit, the slot
		/// (counted from 1) and the part.
		/// </summary>
		[Fact]
		public void EquippingAPartSendsTheUnitItsSlotAndThePart()
		{
			using (var server = new GameServer())
			{
				Parts.Lobby(server, typeof(LLState_Lobby_Lab), new Dictionary<string, string> { { "GetAllUserDataList", Unit(1) }, { "EquipInventoryParts", GameServer.Ok("[]") } });
				LobbyParts.Character();
				var manager = SingletonByMonoBehaviour<LobbyCharacterManager>.Instance;
				manager.ShowChar.gameObject.AddComponent<LobbyCharacterLoader>();
				manager.EquipmentParts(1, 7);
				Assert.True(RunUntil(() => server.Requests.Any(r => r.Api == "EquipInventoryParts")));
				var request = server.Requests.Single(r => r.Api == "EquipInventoryParts");
				Assert.Equal(new[] { "100", "2", "7" }, new[] { request.Form["user_inventory_id"], request.Form["sub_parts_number"], request.Form["equip_id"] });
				Assert.Equal(7, MonsterManager.JoinOfHaving().Single().trn.subPartsId_2);
			}
		}

		/// <summary>
		/// With the home tutorial at its parts step, the lab's parts screen fits the part chosen
		/// into the unit's first slot (the detail's set button): it is sent, and the step is recorded.
		/// </summary>
		[Fact]
		public void WithTheHomeTutorialAtItsPartsStepTheLabsPartsScreenFitsAPartAndTheStepIsRecorded()
		{
			using (var server = new GameServer())
			{
				var screen = PartsScreen(server, 1, new Dictionary<string, string> { { "EquipInventoryParts", GameServer.Ok("[]") } }, "Event_Select_Equip", true);
				Assert.True(Account.IsLabTelmerioPartsSet);
				Click(screen, "LabEquipMentList/detail_window/PartsDetail/detail_window/btn_set");
				Assert.True(RunUntil(() => server.Requests.Any(r => r.Api == "EquipInventoryParts") && Account.IsEndBattleTutorial_2));
			}
		}

		/// <summary>
		/// Into the lab's upgrade screen (kind "Evolution") or attachment screen showing unit 100
		/// (master 5), owning `owned` of material 30 and rarePoint; its one entry turns the unit into
		/// master 6 for 2 of material 30 and 100 rare points. The screen's prefab parts are handed to
		/// it as the loader hands them (Attach with the part's name).
		/// </summary>
		static Transform EvolveScreen(GameServer server, string kind, int owned, int rarePoint, Dictionary<string, string> replies)
		{
			LobbyParts.Messages("Lobby_Lab", "Lobby_LabTelmerioUpgrade.TelmerioUpgradeConfirm", "Evolve,Sure?,Yes,No",
				"Lobby_LabTelmerioAttachment.TelmerioAttachmentConfirm", "Attach,Sure?,Yes,No");
			replies["GetUserData"] = LobbyParts.Profile(",\"rarePoint\":" + rarePoint);
			replies["GetAllUserDataList"] = GameServer.Ok("[{\"inventory\":[{\"index\":\"100\",\"mstId\":5,\"userInventoryId\":100,\"level\":1}],"
				+ "\"evolutionMaterial\":[{\"index\":\"1\",\"mstId\":30,\"num\":" + owned + "}]}]");
			Parts.Lobby(server, kind == "Evolution" ? typeof(LLState_Lobby_LabTelmerioUpgrade) : typeof(LLState_Lobby_LabTelmerioAttachment), replies);
			LobbyParts.Character();
			new GameObject("IconResManager").AddComponent<IconResManager>();
			ILoadJsonUserDefault<MstInventoryEvolution>.GetInstance().Add("5", new MstInventoryEvolution { index = "5", evolved_inventory_id_1 = "6" });
			ILoadJsonUserDefault<MstInventoryAttachment>.GetInstance().Add("5", new MstInventoryAttachment { index = "5", attachment_inventory_id_1 = "6" });
			ILoadJsonUserDefault<MstInventoryEvolutionMaterial>.GetInstance().Add("5_6", new MstInventoryEvolutionMaterial { index = "5_6", org_inventory_id = "5",
				evolved_inventory_id = "6", evolution_material_id_1 = "30", evolution_material_count_1 = 2, price = 100 });
			var evolved = ILoadJsonUserDefault<MstMonster>.GetInstance().Get("6");
			evolved.name = evolved.type_name = "Evolved";
			ILoadJsonUserDefault<MstEvolutionMaterial>.GetInstance().Add("30", new MstEvolutionMaterial { index = "30", name = "Core" });

			var location = kind == "Evolution" ? LocationEntityBase<Lobby_LabTelmerioUpgrade>.getInstance().gameObject : LocationEntityBase<Lobby_LabTelmerioAttachment>.getInstance().gameObject;
			var screen = LobbyParts.Parts(location, "Lab" + kind);
			var parts = new Dictionary<string, GameObject>();
			parts[kind + "List"] = LobbyParts.Parts(screen, kind + "List", kind + "List/Table/button_01:UIEventTrigger", kind + "List/Table/button_01/zoid_name:UILabel",
				kind + "List/Table/button_01/type_name:UILabel", kind + "List/Table/button_01/icon:UISprite");
			var window = kind + "/popup_window/";
			var icon = window + "select_base/select_base_00/UI_parts_evo_icon/UI_parts_evo_icon/";
			parts[kind] = LobbyParts.Parts(screen, kind, window + "point_base/num:UILabel", window + "btn_ok:UIButton", window + "base/Label_up", window + "base/Label_warning:UILabel",
				window + "select_base:UIGrid", icon + "parts_base/parts_name:UILabel", icon + "num:UILabel", icon + "icon:UISprite");
			foreach (var side in new[] { "before/", "after/" })
				LobbyParts.Parts(screen, new[] { "zoid_name", "Lv./num", "type_name", "attribute_icon", "cost/num", "HP/num", "EN/num", "attack/num", "defense/num", "moving_speed/num", "search/num" }
					.Select(label => window + side + label + ":UILabel").Concat(new[] { window + side + "attribute_icon/icon:UISprite" }).ToArray());
			parts[kind + "Effect"] = LobbyParts.Parts(screen, "effect:Animator");
			parts[kind + "Effect3D"] = LobbyParts.Parts(screen, "effect3d:Animator");
			parts["TelmerioList"] = LobbyParts.Parts(screen, "TelmerioList", "TelmerioList/btn_zoid_catalog", "TelmerioList/btn_zoid_color", "TelmerioList/zoid_window");
			parts["TelmerioCatalog"] = Catalog(screen);
			parts["ListView"] = CatalogTests.ListView(LobbyParts.Parts(screen, "list_view", "list_view/DragRoot/Offset/size_grid/UI_parts_item_icon:UIWidget",
				"list_view/DragRoot/Offset/size_grid/UI_parts_item_icon/icon:UISprite"), "UI_parts_zoid_icon");
			parts["TelmerioSort"] = Sort(screen, "sort");

			if (kind == "Evolution") screen.AddComponent<LabTelmerioEvolutionList>(); else screen.AddComponent<LabTelmerioAttachmentList>();
			foreach (var part in parts)
				screen.SendMessage("Attach", new VALVORIASendMessageTelegram { gameObject = part.Value, Parameter = part.Key });
			Assert.True(RunUntil(() => parts[kind + "List"].transform.Find("Table/button_01/type_name").GetComponent<UILabel>().text == "Evolved"));
			// The entry's button, as the player taps it.
			UICamera.Notify(parts[kind + "List"].transform.Find("Table/button_01").gameObject, "OnClick", null);
			EngineLoop.Step();
			return parts[kind].transform;
		}

		/// <summary>
		/// The lab's upgrade (evolution) or attachment confirmed sends the unit and the master it
		/// becomes; done, the screen's dialog closes and the units and the profile are read again.
		/// An error status is shown with its code, the dialog stays and nothing is read again.
		/// </summary>
		[Theory]
		[InlineData("Evolution", 0)]
		[InlineData("Evolution", 100005)]
		[InlineData("Attachment", 0)]
		[InlineData("Attachment", 100005)]
		public void AnEvolutionConfirmedSendsTheUnitAndWhatItBecomes(string kind, int status)
		{
			using (var server = new GameServer())
			{
				var dialog = EvolveScreen(server, kind, 2, 100, new Dictionary<string, string> { { "EvolveInventory", GameServer.Ok("[]", status) } });
				Click(dialog, "popup_window/btn_ok");
				Assert.True(RunUntil(() => GameFlow.DialogShown));
				// The confirming button: the first of the upgrade's dialog, the second of the attachment's.
				if (kind == "Evolution") DialogController.ActionOfYes(); else DialogController.ActionOfNo();
				Assert.True(RunUntil(() => server.Requests.Any(r => r.Api == "EvolveInventory")));
				var request = server.Requests.Single(r => r.Api == "EvolveInventory");
				Assert.Equal(new[] { "100", "6" }, new[] { request.Form["base_user_inventory_id"], request.Form["evolved_inventory_id"] });
				if (status == 0)
					Assert.True(RunUntil(() => !dialog.gameObject.activeSelf && Calls(server, "EvolveInventory").Contains("GetAllUserDataList") && Calls(server, "EvolveInventory").Contains("GetUserData")));
				else
				{
					Assert.True(RunUntil(() => GameFlow.DialogShown && DialogController.instance.label.text.Contains("100005")));
					EngineLoop.Run(1f, true);
					Assert.Equal(new[] { "EvolveInventory" }, Calls(server, "EvolveInventory"));
					Assert.True(dialog.gameObject.activeSelf);
				}
			}
		}

		/// <summary>
		/// The dialog's button takes only an entry whose materials are owned in number (2 of
		/// material 30) and whose rare points (100) are paid for; else a warning shows in its place.
		/// </summary>
		[Theory]
		[InlineData("Evolution", 2, 100, true)]
		[InlineData("Evolution", 1, 100, false)]
		[InlineData("Evolution", 2, 99, false)]
		[InlineData("Attachment", 0, 100, false)]
		[InlineData("Attachment", 2, 99, false)]
		public void TheEvolveButtonTakesOnlyWhatTheMaterialsAndPointsPayFor(string kind, int owned, int rarePoint, bool enabled)
		{
			using (var server = new GameServer())
			{
				var dialog = EvolveScreen(server, kind, owned, rarePoint, new Dictionary<string, string>());
				// The material's icon, after the unit's own in the attachment's.
				Assert.Equal(owned + "/2", dialog.Find("popup_window/select_base").GetComponentsInChildren<UILabel>().Last(l => l.name == "num").text);
				Assert.Equal(enabled, dialog.Find("popup_window/btn_ok").GetComponent<UIButton>().isEnabled);
				Assert.Equal(!enabled, dialog.Find("popup_window/base/Label_warning").gameObject.activeSelf);
			}
		}
	}
}
