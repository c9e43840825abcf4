/*
 * A coroutine started on Start shows the loading indicator and walks map ids from start.mapId
 * through end.mapId. For each map it adds a quest-list request and polls it every frame until
 * loaded, then checks each quest against the start–end range. It then reloads monster and
 * owner-profile data and clears the indicator.
 */
using System.Collections;
using System.Linq;
using UnityEngine;


// クエスト進行情報のまとめ
public class DebugQuestStepClearTool : MonoBehaviour {
	public QuestInfo start;
	public QuestInfo end;

	void Start() {
		StartCoroutine(AccessApi());
	}

	IEnumerator AccessApi() {
		LoadBase.isLoading(true, this);

		int map = int.Parse(start.mapId);
		while(map <= int.Parse(end.mapId)){
			var list = gameObject.AddComponent<LoadJsons_QuestListSub>();
			list.setCategory(new QuestDataCombine()
				{	categ = new QuestCategList(){ index = map.ToString() } }
			);
			while (list.isLoaded() == false) {
				yield return true;
			}

			var questinfo = list.GetAll().Values.ToArray();
			Debug.LogWarning("QuestCategList access ...{0} count: {1}", end.ToString(), questinfo.Length);

			foreach (var q in questinfo) {


				// Positions are map*10000 + part*100 + quest, so map 3, part 2, quest 5 gives
				// 30205. This ordering holds only while part and quest stay below 100.
				long from = (long)int.Parse(start.mapId) * 10000 + (long)int.Parse(start.partId) * 100 + (long)int.Parse(start.questId);
				long current = (long)int.Parse(q.mapId) * 10000 + (long)int.Parse(q.partId) * 100 + (long)int.Parse(q.questId);
				long tonum = (long)int.Parse(end.mapId) * 10000 + (long)int.Parse(end.partId) * 100 + (long)int.Parse(end.questId);
				
				if (current >= tonum){
					break;
				} else if (from > current) {
					continue;
				}

			}

			map++;
		}

		MonsterManager.Reload(true);
		OwnerProfileManager.Reload(OwnerProfileManager.reloadtype.ownerprofile_noitem);
		LoadBase.isLoading(false,this);
		yield break;
	}
}
