/// <summary>
/// Debug screen that plays the story sequences; back returns to the title.
/// </summary>
public class VSequenceViewer : LocationDefault<VSequenceViewer>
{
}
