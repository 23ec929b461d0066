/*
 * Public contracts in which a factory asynchronously supplies a provider. The provider loads a
 * component, reports its language, can be flushed, and raises events when the code or the language
 * changes.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common
{
	public interface IComponentProvider
	{
		Task<IComponent> LoadComponentAsync(IServiceProvider services, CancellationToken cancellationToken);
		event Action OnCodeChanged;
		event Action OnLanguageChanged;
		string Language { get; }
		void Flush();
	}
	public interface IComponentProviderFactory
	{
		Task<IComponentProvider> GetProvider(CancellationToken cancellationToken);
	}
}
