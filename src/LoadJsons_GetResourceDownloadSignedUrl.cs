/*
 * Sends base_url to the server. When the response is applied, it copies the returned signedUrl
 * into the public field before the base stores the record, so callers can read it from the loader.
 */
using System.Collections.Generic;

public class LoadJsons_GetResourceDownloadSignedUrl : ILoadJsonUserNlib<JsonData_GetResourceDownloadSignedUrl, GetResourceDownloadSignedUrl>
{
	public string base_url;
	public string signedUrl;
	
	public override string getMyApiName() { return ApiTarget.Name.GetResourceDownloadSignedUrl.ToString(); }

	protected override Dictionary<string, object> getNlibPostParameter()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("base_url", base_url);
		return param;
	}
	
	protected override void setParamExtension(ref ISetting val)
	{
		var entity = val as GetResourceDownloadSignedUrl;
		signedUrl = entity.signedUrl;
		
		base.setParamExtension(ref val);
	}
}
