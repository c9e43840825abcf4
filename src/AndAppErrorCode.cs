/*
 * Maps negative AndApp result codes to how the game reacts to them. AndAppManager.checkErrorCode
 * looks a nonzero code up in List and, if the entry has an action, calls it with the code and the
 * entry. Each entry has three parts: a category (all, init, purchase or userId), a message key
 * string and an AndAppError handler. The handlers are toTitle, toReboot and toPurchaseError. A
 * code missing from the table is only logged by the caller and triggers no action.
 */
using UnityEngine;
using System.Collections.Generic;

public static class AndAppErrorCode
{
    #region ErrorCodeList
	/// <summary>
	/// Keys must be unique, because the collection initializer calls Add and a repeated key would
	/// throw while the class is being initialized. Entry order does not matter for lookup, which is
	/// why -21011 can follow -21071. Many codes share the same message key and differ only in
	/// category or action.
	/// </summary>
	public static readonly Dictionary<int,AndAppErrorInfo> List = new Dictionary<int,AndAppErrorInfo>(){
		{-10001, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.all, message = "AndAppErrorCode.Invalid", action = AndAppError.toTitle }},
		{-20001, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.all, message = "AndAppErrorCode.ClientNotFound", action = AndAppError.toReboot }},
		{-21000, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.all, message = "AndAppErrorCode.NetworkError", action = AndAppError.toTitle }},
		{-21001, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.all, message = "AndAppErrorCode.Invalid", action = AndAppError.toTitle }},
		{-21002, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.all, message = "AndAppErrorCode.Invalid", action = AndAppError.toTitle }},
		{-21003, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.all, message = "AndAppErrorCode.Invalid", action = AndAppError.toTitle }},
		{-21004, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.all, message = "AndAppErrorCode.Invalid", action = AndAppError.toTitle }},
		{-21005, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.all, message = "AndAppErrorCode.MultiBoot", action = AndAppError.toReboot }},
		{-21014, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.all, message = "AndAppErrorCode.Invalid", action = AndAppError.toTitle }},
		{-21015, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.init, message = "AndAppErrorCode.InvalidApplication", action = AndAppError.toReboot }},
		{-21050, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.init, message = "AndAppErrorCode.InvalidVersion", action = AndAppError.toReboot }},
		{-21051, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.init, message = "AndAppErrorCode.InvalidVersion", action = AndAppError.toReboot }},
		{-21071, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.all, message = "AndAppErrorCode.ClientNotFound", action = AndAppError.toReboot }},
		{-21011, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.purchase, message = "AndAppErrorCode.Invalid", action = null }},
		{-21012, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.purchase, message = "AndAppErrorCode.PurchaseError", action = AndAppError.toPurchaseError }},
		{-21013, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.purchase, message = "AndAppErrorCode.PurchaseError", action = AndAppError.toPurchaseError }},
		{-21022, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.purchase, message = "AndAppErrorCode.PurchaseNotConsume", action = AndAppError.toPurchaseError }},
		{-21032, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.purchase, message = "AndAppErrorCode.PurchaseError", action = AndAppError.toPurchaseError }},
		{-21042, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.purchase, message = "AndAppErrorCode.PurchaseMultiBuy", action = AndAppError.toPurchaseError }},
		{-21061, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.userId, message = "AndAppErrorCode.Invalid", action = AndAppError.toTitle }},
		{-21062, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.userId, message = "AndAppErrorCode.Invalid", action = AndAppError.toTitle }},
		{-21063, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.userId, message = "AndAppErrorCode.Invalid", action = AndAppError.toTitle }},
		{-30001, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.all, message = "AndAppErrorCode.Invalid", action = AndAppError.toTitle }},
		{-30002, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.init, message = "AndAppErrorCode.Invalid", action = AndAppError.toTitle }},
		{-30003, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.all, message = "AndAppErrorCode.Invalid", action = AndAppError.toTitle }},
		{-30004, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.all, message = "AndAppErrorCode.Invalid", action = AndAppError.toTitle }},
		{-30005, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.all, message = "AndAppErrorCode.ClientNotFound", action = AndAppError.toReboot }},
		{-30010, new AndAppErrorInfo(){ err_type = AndAppErrorInfo.ErrorType.all, message = "AndAppErrorCode.Invalid", action = AndAppError.toTitle }},
    };
    #endregion
}
