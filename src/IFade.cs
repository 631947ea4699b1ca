/// <summary>
/// Something that shows more or less of itself: Range runs from 0 to 1.
/// </summary>
public interface IFade
{
	float Range { get; set; }
}
