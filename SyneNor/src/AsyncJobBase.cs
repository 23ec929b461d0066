internal abstract class AsyncJobBase
{
    protected abstract Task<int> GetStatusAsync();
    protected abstract Task ProcessAsync(int loadError);
    public abstract Task SaveAsync(string path, ActivationInfo activation);
    public abstract Task<string> ReadAsync();
    public abstract Task ValidateAsync(ActivationInfo activation);

    public async Task<int> RunAsync(SeverityLevel request, string path, Guid productId, LicenseKey options)
    {
        var loadError = await GetStatusAsync();
        if (loadError == 0)
        {
            loadError = GenerateCode(request, path, productId, options);
            await ProcessAsync(loadError);
        }

        return loadError;
    }

    public Task StartAsync()
    {
        return ProcessAsync(0);
    }

    protected virtual int GenerateCode(SeverityLevel request, string path, Guid productId, LicenseKey options)
    {
        var sessionToken = new Random();
        return sessionToken.Next();
    }
}
