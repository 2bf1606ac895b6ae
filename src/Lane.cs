/// <summary>
/// One of the five lanes of the road; Pos is its x, with the middle lane at 0.
/// </summary>
public sealed class Lane
{
	public static readonly Lane Left = new Lane(-6);
	public static readonly Lane MiddleLeft = new Lane(-3);
	public static readonly Lane Middle = new Lane(0);
	public static readonly Lane MiddleRight = new Lane(3);
	public static readonly Lane Right = new Lane(6);

	public float Pos { get; private set; }

	Lane(float pos)
	{
		this.Pos = pos;
	}
}
