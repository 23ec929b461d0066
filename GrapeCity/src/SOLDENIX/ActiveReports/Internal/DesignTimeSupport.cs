/*
 * Lets callers run the same editing code at design time and at run time. A sited root component
 * turns design mode on and caches the designer host and component change service. Without a site,
 * each operation either does nothing or calls its delegate with null. Collection edits are wrapped
 * in changing and changed notifications so the designer can record them. UpdateCollection does
 * this in one call; otherwise BeginUpdateCollection and EndUpdateCollection must be called as a
 * pair around the edit.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// デザイン時情報を保持するオブジェクトの定義を行います。
	/// </summary>
	internal sealed class DesignTimeSupport
	{
		readonly bool _designTime = false;
		bool _initializing = false;
		readonly IDesignerHost _host;
		readonly IComponentChangeService _componentChangeService;
		/// <summary>
		/// Not readonly because the InheritanceService property fetches it on first use.
		/// </summary>
		IInheritanceService _inheritanceService;

		/// <summary>
		/// rootComponent に関連づいたデザインモードです。
		/// </summary>
		public DesignTimeSupport(IComponent rootComponent)
		{
			if (rootComponent == null)
			{
				throw new ArgumentNullException(nameof(rootComponent));
			}
			var s = rootComponent.Site;
			if (s == null)
			{
				return;
			}
			_designTime = true;
			// The site's container is cast directly, so a container that is not an IDesignerHost
			// throws here.
			_host = (IDesignerHost)s.Container;
			_componentChangeService = (IComponentChangeService)_host.GetService(typeof(IComponentChangeService));
		}

		/// <summary>
		/// デザインタイムかどうかを返します。
		/// </summary>
		public bool IsDesignTime
		{
			get => _designTime;
		}

		/// <summary>
		/// コンポーネントのホストを返します。
		/// </summary>
		public IDesignerHost Host
		{
			get => _host;
		}

		/// <summary>
		/// 継承サービスを返します。
		/// </summary>
		IInheritanceService InheritanceService
		{
			get
			{
				if (_designTime)
				{
					// A null result from the host leaves the field null, so the lookup is repeated
					// on the next access.
					if (_inheritanceService == null)
					{
						_inheritanceService = _host.GetService(typeof(IInheritanceService)) as IInheritanceService;
					}
				}
				return _inheritanceService;
			}
		}

		/// <summary>
		/// 指定されたコンポーネントが継承されているかどうかを調べます。
		/// </summary>
		/// <param name="component">調べるコンポーネント。</param>
		/// <returns>true はコンポーネントが継承された場合に返され、それ以外の場合は false です。</returns>
		public bool IsInherited(IComponent component)
		{
			return _designTime && IsInheritedImpl(component);
		}

		bool IsInheritedImpl(IComponent a)
		{
			if (InheritanceService == null)
			{
				return false;
			}
			// Any level other than NotInherited counts as inherited, so both Inherited and
			// InheritedReadOnly return true.
			return InheritanceService.GetInheritanceAttribute(a).InheritanceLevel != InheritanceLevel.NotInherited;
		}

		/// <summary>
		/// コンポーネントを配置から削除し、すべてのリソースを破棄して、メモリを解放します。
		/// </summary>
		/// <param name="component">削除するコンポーネント</param>
		public void DestroyComponent(IComponent component)
		{
			if (component == null)
			{
				throw new ArgumentNullException(nameof(component));
			}

			if (_designTime)
			{
				// Outside design time the component is left untouched and is not disposed.
				_host.DestroyComponent(component);
			}
		}

		/// <summary>
		/// コレクションの更新を行います。
		/// </summary>
		/// <param name="component">コレクションを保有するコンポーネント</param>
		/// <param name="member">コレクションのmember名</param>
		/// <param name="updateCollection">コレクションを更新するコード</param>
		public void UpdateCollection(object component, string member, Action<PropertyDescriptor> updateCollection)
		{
			// The descriptor is looked up before the mode check but used only at design time. An
			// unknown member name yields null, which is then passed as the member in both
			// notifications.
			var prop = TypeDescriptor.GetProperties(component)[member];
			if (!_designTime)
			{
				updateCollection(null);
				return;
			}
			_componentChangeService.OnComponentChanging(component, prop);
			updateCollection(prop);
			// Old and new values are passed as null, so listeners learn only which member changed.
			_componentChangeService.OnComponentChanged(component, prop, null, null);
		}

		/// <summary>
		/// コンポーネントのトランザクションを続行します。
		/// </summary>
		/// <param name="name">トランザクションの名前</param>
		/// <param name="body">トランザクション内で実行されるコード</param>
		public void DoTransaction(string name, Action<DesignerTransaction> body)
		{
			if (!_designTime)
			{
				body(null);
				return;
			}
			// If body throws, Commit is skipped, and disposing an uncommitted DesignerTransaction
			// cancels it.
			using (var t = _host.CreateTransaction(name))
			{
				body(t);
				t.Commit();
			}
		}

		/// <summary>
		/// コレクション編集開始イベントをコンポーネント変更サービスに通知する
		/// </summary>
		/// <param name="component">コレクションを保有するコンポーネント</param>
		/// <param name="member">コレクションのmember名</param>
		public void BeginUpdateCollection(object component, string member)
		{
			if (_designTime)
			{
				var prop = TypeDescriptor.GetProperties(component)[member];
				_componentChangeService.OnComponentChanging(component, prop);
			}
		}

		/// <summary>
		/// コレクション編集終了イベントをコンポーネント変更サービスに通知する
		/// </summary>
		/// <param name="component">コレクションを保有するコンポーネント</param>
		/// <param name="member">コレクションのmember名</param>
		public void EndUpdateCollection(object component, string member)
		{
			if (_designTime)
			{
				var prop = TypeDescriptor.GetProperties(component)[member];
				// Must follow a BeginUpdateCollection for the same component and member so the
				// changing and changed notifications stay paired.
				_componentChangeService.OnComponentChanged(component, prop, null, null);
			}
		}
	}
}
