/// <summary>
/// Generic priority queue with push, pop and peek, where Push returns an int and Update takes one.
/// </summary>
public interface IPriorityQueue<T>
{
	int Push(T item);
	T Pop();
	T Peek();
	void Update(int i);
}
