/// <summary>
/// Two display modes for worker recruitment: the default view and an info view.
/// </summary>
public enum WorkerRecruitmentUIMode
{
    WorkerDefault = 0,
    WorkerInfo = 1
}
