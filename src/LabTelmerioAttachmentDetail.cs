//==============================================================
/// <summary>
/// クラス名 : LabTelmerioAttachmentDetail
///
/// 概　要 :詳細を確認クラス
///
///
/// </summary>
//==============================================================
using UnityEngine;

public class LabTelmerioAttachmentDetail : LabTelmerioDetail
{
	//進化後べつアイテム
    protected override void Awake()
    {
        // Binds to this object itself rather than a "detail_window" child. Level starts at 1 until
        // Setup assigns the real level.
        Initialize (gameObject);
        Level = 1;
    }
}
