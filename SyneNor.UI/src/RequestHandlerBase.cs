/// <summary>
/// A store that a licence request runs through: it keeps the licence text and the request count
/// that the server checks against the reply.
/// </summary>
internal abstract class RequestHandlerBase
{
    protected abstract Task<int> FetchCountAsync();
    protected abstract Task ApplyStepAsync(int value);
    public abstract Task SaveRecordAsync(string licenseText, ActivationRecord record);
    public abstract Task<string> ReadTextAsync();
    public abstract Task RemoveRecordAsync(ActivationRecord record);

    /// <summary>
    /// A stored count is used again; without one a new count is made and stored.
    /// </summary>
    public async Task<int> ExecuteAsync(ProcessStep step, string serialKey, Guid deviceGuid, ClientIdentity identity)
    {
        var count = await FetchCountAsync();
        if (count == 0)
        {
            count = CreateCount(step, serialKey, deviceGuid, identity);
            await ApplyStepAsync(count);
        }

        return count;
    }

    /// <summary>
    /// Clears the stored count once a licence is in place.
    /// </summary>
    public Task StartAsync()
    {
        return ApplyStepAsync(0);
    }

    protected virtual int CreateCount(ProcessStep step, string serialKey, Guid deviceGuid, ClientIdentity identity)
    {
        return new Random().Next();
    }
}
