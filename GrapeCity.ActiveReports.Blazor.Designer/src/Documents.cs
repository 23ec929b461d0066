/*
 * Lets C# code query and drive the designer's current document by forwarding each method's call,
 * by name and with its arguments, to one JavaScript object, then awaiting and deserializing the
 * result. Instances are only created inside the assembly, from an existing object reference that
 * every method shares.
 */
namespace GrapeCity.ActiveReports.Blazor.Designer
{
	using Microsoft.JSInterop;
	using System.Threading.Tasks;

	public class Documents
	{
		/// <summary>
		/// Every call goes through this reference, and this class never disposes it.
		/// </summary>
		private readonly IJSObjectReference _jsInstance;
		internal Documents(IJSObjectReference jsInstance)
		{
			_jsInstance = jsInstance;
		}

		public async ValueTask<bool> HasUnsavedChanges()
		{
			return await _jsInstance.InvokeAsync<bool>("hasUnsavedChanges");
		}

		public async ValueTask<bool> IsNew()
		{
			return await _jsInstance.InvokeAsync<bool>("isNew");
		}

		public async ValueTask<CurrentDocumentInfo> Info()
		{
			return await _jsInstance.InvokeAsync<CurrentDocumentInfo>("info");
		}

		public async ValueTask<CreateDocumentInfo> Create(CreateDocumentOptions options)
		{
			return await _jsInstance.InvokeAsync<CreateDocumentInfo>("create", options);
		}

		/// <summary>
		/// Returns no value, so callers only learn that the JS call finished, unlike OpenById.
		/// </summary>
		public async Task Open()
		{
			await _jsInstance.InvokeVoidAsync("open");
		}

		/// <summary>
		/// When name and content are omitted, they are sent to the JS call as null arguments.
		/// </summary>
		public async ValueTask<OpenDocumentInfo> OpenById(string id, SupportedDocumentType type, string name = null, string content = null)
		{
			return await _jsInstance.InvokeAsync<OpenDocumentInfo>("openById", id, type, name, content);
		}

		public async Task Save()
		{
			await _jsInstance.InvokeVoidAsync("save");
		}

		public async Task SaveAs()
		{
			await _jsInstance.InvokeVoidAsync("saveAs");
		}

		public async ValueTask<SaveDocumentInfo> SaveById(string id, string name = null)
		{
			return await _jsInstance.InvokeAsync<SaveDocumentInfo>("saveById", id, name);
		}

		public async ValueTask<SaveDocumentInfo> SaveByName(string name)
		{
			return await _jsInstance.InvokeAsync<SaveDocumentInfo>("saveByName", name);
		}
	}
}
