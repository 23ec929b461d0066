internal abstract class AppInfoBase
{
    public abstract string AppName { get; }
    public abstract Guid AppId { get; }
    public abstract Version AppVersion { get; }
}
