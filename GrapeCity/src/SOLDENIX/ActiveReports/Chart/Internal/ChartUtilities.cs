using System;
using System.ComponentModel;
using System.Reflection;
using System.Collections;
using GrapeCity.ActiveReports.Chart;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal static partial class ChartUtilities
	{
		internal const string NameAuto = "Auto";

		/**
		 * Create an InstanceDescriptor for the design time property editor
		 */
		public static InstanceDescriptor CreateInstanceDescriptor(Object val, Type type)
		{
			if (val != null)
			{
				MethodInfo Method = null;

				// find the property with a name of name
				// we assume here that we're looking for just a string object        
				// this is failsafe because of the try..catch below.
				try
				{
					// Reflection finds a public Name getter; any failure falls through to the
					// parameterless constructor.
					Method = val.GetType().GetMethod("get_Name");
					// if the name is actually a string then create the descriptor
					object name = null;
					if (Method != null)
					{
						name = Method.Invoke(val, new Object[] { });
					}
					if (name != null)
					{
						return new InstanceDescriptor(type.GetConstructor(new Type[] { typeof(String) }), new object[] { name });
					}
				}
				catch
				{
					//do nothing.
				}
			}
			//try the parameterless constructor
			ConstructorInfo ci = type.GetConstructor(new Type[0]);
			if (ci != null)
			{
				return new InstanceDescriptor(ci, new object[0]);
			}
			return null;
		}
		public static bool EqualsByProperties(object lft, object rght)
		{
			IComparableByProperties precompare = lft as IComparableByProperties;
			if (precompare != null)
			{
				return precompare.EqualsByProperties(rght);
			}
			// Without IComparableByProperties this is ordinary Equals, and a null lft throws.
			return lft.Equals(rght);
		}

		/**
		 * Creates a deep copy( 'clone') of the land object.
		 */
		public static object CloneItem(object obj)
		{
			if (obj == null)
			{
				return null;
			}

			Type type = obj.GetType();
			ICloneable c = obj as ICloneable;

			ConstructorInfo[] ci = type.GetConstructors(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
			// no constructors found, throw an exception, since at least the default
			// constructor should exist
			// if this code will be extended to constructors with access modifiers other than
			// public, this code will have to be changed
			if (ci == null || ci.Length == 0)
			{
				throw new InvalidOperationException("No constructors found in type " + type.Name);
			}
			// Each public constructor is tried in order; the first one whose trial instance equals
			// the original by properties is used again with cloned arguments, so the result does
			// not share graph items with the original.
			foreach (ConstructorInfo ctor in ci)
			{
				object[] ctorParams;
				object newInstance = makeNewInstance(ctor, obj, out ctorParams);
				if (newInstance != null)
				{
					// check if the created object is Equal to the original
					if (ChartUtilities.EqualsByProperties(newInstance, obj))
					{
						// copy the parameters
						object[] newParms = new object[ctorParams.Length];
						for (int idx = 0; idx < ctorParams.Length; idx++)
						{
							object parm = ctorParams[idx];
							// is the param null ?
							if (parm == null)
							{
								newParms[idx] = null;
								continue;
							}

							// is the params an IGraphItem ?
							if (parm is Item)
							{
								// Item arguments are deep-cloned recursively.
								newParms[idx] = CloneItem(parm);
								continue;
							}
							// is the param a value type
							if (parm.GetType().IsPrimitive || parm.GetType().IsEnum || parm is System.Drawing.Color)
							{
								newParms[idx] = parm;
								continue;
							}
							// is the param one of the table that keeps track of annotations?
							if (parm is GrapeCity.ActiveReports.Chart.Annotations.AnnotationsCollection && obj is Series)
							{
								GrapeCity.ActiveReports.Chart.Annotations.AnnotationsCollection parmAsAnnotations = (GrapeCity.ActiveReports.Chart.Annotations.AnnotationsCollection)parm;
								GrapeCity.ActiveReports.Chart.Annotations.AnnotationsCollection newTable = new GrapeCity.ActiveReports.Chart.Annotations.AnnotationsCollection();
								foreach (GrapeCity.ActiveReports.Chart.Annotations.Annotation a in parmAsAnnotations)
								{
									newTable.Add((GrapeCity.ActiveReports.Chart.Annotations.Annotation)CloneItem(a));
								}
								newParms[idx] = newTable;
								continue;
							}
							// is the parm clonable?
							if (parm is ICloneable)
							{
								newParms[idx] = ((ICloneable)parm).Clone(); ;
								continue;
							}
							// we got to this point - too bad :(
							throw new InvalidOperationException("Don't know how to clone the parameter to constructor (" + ctor.DeclaringType.FullName + ") - parameter type:" + parm.GetType().FullName);
						}
						// now, that we have the right parameters, create the new instance
						newInstance = ctor.Invoke(newParms);
						return newInstance;
					}
				}
			}

			// ok, we couldn't create an expected instance throught the defined constructors
			// this would probably mean that there's no parameterless constructor declared or defined
			// but we might have ICloneable...

			if (c != null)
			{
				return c.Clone();
			}
			throw new InvalidOperationException("Unable to clone object of type " + obj.GetType());
		}
		/**
		 * Tries to get he parameters to the Ctor and to invoke with them.
		 * if it cannot get all the parameters - returns null
		 * if it fails to create the instance - returns null
		 * if it manages to create the instance - returns the instance
		 */
		private static object makeNewInstance(ConstructorInfo ctor, object original, out object[] ctorParams)
		{
			object retValue = null;

			int ctorArgCount;

			ParameterInfo[] parms = ctor.GetParameters();
			if (parms != null)
			{
				ctorArgCount = parms.Length;
				ctorParams = new object[ctorArgCount];
			}
			else
			{
				ctorArgCount = 0;
				ctorParams = new object[0];
			}

			// get the properties
			System.Reflection.PropertyInfo[] oldProps = original.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
			for (int i = 0; i < ctorArgCount; i++)
			{
				string parmName = parms[i].Name;
				// the ctor parameters are camel-cased
				// the properties are PascalCased
				// make sure that we use the correct case here
				parmName = parmName.Substring(0, 1).ToUpper(System.Globalization.CultureInfo.InvariantCulture) + parmName.Substring(1);
				// probably doing reflection here is not in every case the fastest way out of this problem
				// but on the other hand, it's definitive
				bool found = false;
				foreach (PropertyInfo pi in oldProps)
				{
					if (pi.Name == parmName)
					{
						ctorParams[i] = pi.GetValue(original, null);
						found = true;
						break;
					}
				}
				if (!found)
				{
					// A parameter with no matching public property rules the constructor out.
					return null;
				}
			}
			// mark all the graph items as "not attachable" since they should
			// be cloned first
			foreach (object o in ctorParams)
			{
				IGraphItem p = o as IGraphItem;
				if (p != null)
				{
					// The arguments are marked not attachable during the trial construction so
					// that the trial object does not take them over as its children.
					p.IsAttachable = false;
				}
			}

			try
			{
				retValue = ctor.Invoke(ctorParams);
			}
			catch (MethodAccessException)
			{ }
			catch (ArgumentException)
			{ }
			catch (TargetInvocationException)
			{ }
			catch (TargetParameterCountException)
			{ }
			finally
			{
				// Attachability is restored even when the constructor throws; the listed
				// exceptions just make this constructor count as unusable, while others propagate.
				foreach (object item in ctorParams)
				{
					IGraphItem r = item as IGraphItem;
					if (r != null)
					{
						r.IsAttachable = true;
					}
				}
			}
			return retValue;
		}
		public static PropertyInfo[] ExcludeProperties(PropertyInfo[] properties, string[] propsToFilter)
		{
			ArrayList propsList = new ArrayList();
			HashSet<string> filter = new HashSet<string>(propsToFilter);
			for (int i = 0; i < properties.Length; i++)
			{
				PropertyInfo property = properties[i];
				if (!filter.Contains(property.Name))
				{
					propsList.Add(property);
				}
			}
			return (PropertyInfo[])propsList.ToArray(typeof(PropertyInfo));
		}
		public static PropertyDescriptorCollection ExcludePropertyDescriptors(PropertyDescriptorCollection properties, string[] propsToFilter)
		{
			ArrayList propsList = new ArrayList();
			HashSet<string> filter = new HashSet<string>(propsToFilter);
			foreach (PropertyDescriptor property in properties)
			{
				if (filter.Contains(property.Name))
				{
					continue;
				}
				propsList.Add(property);
			}
			return new PropertyDescriptorCollection((PropertyDescriptor[])propsList.ToArray(typeof(PropertyDescriptor)));
		}

		public static global::System.ComponentModel.TypeConverter.StandardValuesCollection ExcludeStandardValues(ITypeDescriptorContext value, TypeConverter typeConverter, global::System.ComponentModel.TypeConverter.StandardValuesCollection sharpValues)
		{
			ArrayList filteredValues = new ArrayList();
			foreach (object item in sharpValues)
			{
				// Keeps only the values this converter considers valid for the context.
				if (typeConverter.IsValid(value, item))
				{
					filteredValues.Add(item);
				}

			}
			return new TypeConverter.StandardValuesCollection(filteredValues);
		}
	}
}
