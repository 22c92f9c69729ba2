/// <summary>
/// Wraps a Queue&lt;T&gt; so that Enqueue and Peek each run under one private lock; Peek returns
/// default(T) on an empty queue instead of throwing.
/// </summary>
public class ConcurrentQueue<T> {
	private System.Collections.Generic.Queue<T> queue;
	private System.Object syncLock = new System.Object();

	public ConcurrentQueue () {
		this.queue = new System.Collections.Generic.Queue<T>();
	}

	public T Peek() {
		lock (syncLock) {
			if (this.queue.Count == 0) {
				return default(T);
			}
			return this.queue.Peek();
		}
	}

	public void Enqueue(T obj) {
		lock (syncLock) {
			this.queue.Enqueue(obj);
		}
	}
}
