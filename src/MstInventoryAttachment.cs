/*
 * Master record naming up to three attachment ids for an item. AttachmentIds gathers the non-empty
 * ids in slot order into a list that is built once and cached.
 */
using System.Collections.Generic;

/// <summary>
/// MstInventoryAttachmentのデータクラス
/// </summary>
[System.Serializable]
public class MstInventoryAttachment : ISetting
{
	/// <summary>
	/// ユーザー装備品ID(アタッチメント) 1つめ
	/// </summary>
	public string attachment_inventory_id_1 { get; set; }

	/// <summary>
	/// ユーザー装備品ID(アタッチメント) 2つめ
	/// </summary>
	public string attachment_inventory_id_2 { get; set; }

	/// <summary>
	/// ユーザー装備品ID(アタッチメント) 3つめ
	/// </summary>
	public string attachment_inventory_id_3 { get; set; }

	private List<string> attachmentInventoryIds;

	/// <summary>
	/// アタッチ可能なアタッチメントのID
	/// </summary>
	public List<string> AttachmentIds
	{
		get
		{
			// Built only on first read, so later changes to the three id properties are not
			// reflected, and every caller receives the same list instance.
			if (attachmentInventoryIds != null) return attachmentInventoryIds;
			attachmentInventoryIds = new List<string>();
			// Null or empty slots are skipped without leaving gaps, so ids in slots 1 and 3
			// produce a two-item list.
			if (!attachment_inventory_id_1.IsNullOrEmpty())
				attachmentInventoryIds.Add(attachment_inventory_id_1);
			if (!attachment_inventory_id_2.IsNullOrEmpty())
				attachmentInventoryIds.Add(attachment_inventory_id_2);
			if (!attachment_inventory_id_3.IsNullOrEmpty())
				attachmentInventoryIds.Add(attachment_inventory_id_3);

			return attachmentInventoryIds;
		}
	}
}

public class MstInventoryAttachmentGetter : ISettingGetter<MstInventoryAttachment>
{
}
