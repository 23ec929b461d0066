/*
 * Defines the attached Behaviors property that ties a BehaviorCollection to a WPF element.
 * GetBehaviors creates and stores an empty collection on first read. The change callback clears
 * the old collection's host and makes the element the new collection's host.
 */
using System;
using System.ComponentModel;
using System.Windows;
using GrapeCity.ActiveReports.Framework.Behaviors;

namespace GrapeCity.ActiveReports.Framework
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class Setup
	{
		public static readonly DependencyProperty BehaviorsProperty;

		static Setup()
		{
			Setup.BehaviorsProperty = DependencyProperty.RegisterAttached("Behaviors", typeof(BehaviorCollection), typeof(UIElement), new PropertyMetadata(new PropertyChangedCallback(Setup.OnBehaviorsChanged)));
		}

		public static BehaviorCollection GetBehaviors(DependencyObject obj)
		{
			// Storing the lazily created collection fires OnBehaviorsChanged, which makes obj its
			// host.
			BehaviorCollection value = (BehaviorCollection)obj.GetValue(Setup.BehaviorsProperty);
			if (value == null)
			{
				value = new BehaviorCollection();
				obj.SetValue(Setup.BehaviorsProperty, value);
			}
			return value;
		}

		private static void OnBehaviorsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			BehaviorCollection oldValue = (BehaviorCollection)args.OldValue;
			BehaviorCollection newValue = (BehaviorCollection)args.NewValue;
			// Setting the same instance again does nothing.
			if (oldValue != newValue)
			{
				if (oldValue != null && oldValue.HostObject != null)
				{
					oldValue.HostObject = null;
				}
				if (newValue != null && obj != null)
				{
					// Assigning a collection that already has a host throws, so a collection
					// cannot be shared between elements.
					if (newValue.HostObject != null)
					{
						throw new InvalidOperationException("Object already has behaviors collection attached");
					}
					newValue.HostObject = obj;
				}
			}
		}

		public static void SetBehaviors(DependencyObject obj, BehaviorCollection behaviors)
		{
			obj.SetValue(Setup.BehaviorsProperty, behaviors);
		}
	}
}
