/*
 * Defines generic success and error callbacks for loading an item.
 */
#region


#endregion

namespace Belvevik.Kotr.Utility {
    public delegate void OnSuccess<T>(T item);

    public delegate void OnError();
}
