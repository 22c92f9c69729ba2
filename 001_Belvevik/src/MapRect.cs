/// <summary>
/// A rectangle of whole tiles. Map rows grow downward, so Top is the smallest row and Bottom is
/// Top + height; Right and Bottom are exclusive. Two rects with the same edges are equal.
/// </summary>
public struct MapRect
{
	public int Left;
	public int Top;
	public int width;
	public int height;

	public MapRect(int left, int top, int width, int height)
	{
		Left = left;
		Top = top;
		this.width = width;
		this.height = height;
	}

	public int Right { get { return Left + width; } }
	public int Bottom { get { return Top + height; } }

	public void Set(int left, int top, int width, int height)
	{
		Left = left;
		Top = top;
		this.width = width;
		this.height = height;
	}

	public bool Contains(int x, int y)
	{
		return x >= Left && x < Right && y >= Top && y < Bottom;
	}

	public static bool operator ==(MapRect a, MapRect b)
	{
		return a.Left == b.Left && a.Top == b.Top && a.width == b.width && a.height == b.height;
	}

	public static bool operator !=(MapRect a, MapRect b)
	{
		return !(a == b);
	}

	public override bool Equals(object obj)
	{
		return obj is MapRect && this == (MapRect)obj;
	}

	public override int GetHashCode()
	{
		return ((Left * 397 ^ Top) * 397 ^ width) * 397 ^ height;
	}
}
