/*
 * Social linkage setting holding an array of present prizes, plus its JSON type.
 */
using LitJson;

public class JsonData_SocialLinkage : JsonData{}

[System.Serializable]
public class SocialLinkage : ISetting {
	public PrizeData[] present { get; set; }
}
