/*
 * Rebuilds chart objects as separate copies by reflection and builds InstanceDescriptors for them,
 * with small helpers that filter property lists and standard-value lists. RecreateObject tries
 * each public constructor through TryRecreateObject, which fills parameters from same-named
 * readable properties of the source. The first constructor whose trial result compares equal to
 * the source is invoked again with copied arguments, and Item arguments are rebuilt recursively.
 * When no constructor fits, ICloneable is used; otherwise an InvalidOperationException is thrown.
 */
using System.Drawing;
using System.Globalization;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.ComponentModel;
using System.Collections;
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Chart.Annotations;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class ConstructorResolver
    { 
        internal const string NameAuto = "Auto";

        /// <summary>
        /// Private constructor; every member is static.
        /// </summary>
        private ConstructorResolver()
        {
        }

		// Создаёт instanceDescriptor, позволяющий создать объект переданного типа таким способом, который записан в obj
		public static InstanceDescriptor GetBestConstructor(object obj, Type type)
		{
            // An object with a public ToXmlString method is described as a call to the type's
            // single-string constructor with that XML. A null obj or a null result falls through
            // to the parameterless constructor, and null is returned when that is absent too.
            System.Reflection.MethodInfo toXmlMethod = obj?.GetType().GetMethod("ToXmlString");
            object str = toXmlMethod?.Invoke(obj, new object[0]);
            if (str != null)
            {
                // Пытается использовать конструктор с аргументом xmlstring
                ConstructorInfo ci = type.GetConstructor(new Type[] { typeof(string) });
                return new InstanceDescriptor(ci, new object[] { str });
            }
            // Пытается использовать конструктор без аргументов
            ConstructorInfo emptyCtor = type.GetConstructor(new Type[0]);
            if (emptyCtor != null)
                return new InstanceDescriptor(emptyCtor, new object[0]);
            return null;
        }

        public static bool graphObjectsEqual(object obj1, object obj2)
        {
            // IComparableByProperties lets a freshly built object count as equal to its source by
            // property values; otherwise Equals decides. obj1 must not be null.
            IComparableByProperties cp = obj1 as IComparableByProperties;
            if (cp != null)
                return cp.EqualsByProperties(obj2);
            return obj1.Equals(obj2);
        }
        
        // Создаёт новый объект типа, как у переданного, с применением его свойств
        // Такой объект является точной копией переданного. Для стандартных типов используется их конструктор без аргументов
        // Для таких объектов как Item - идентичных свойствами, но не тождественных используется конструктор, имеющий аргументы, которые
        // совпадают с названиями свойств объекта.
        public static object RecreateObject(object obj)
        {
            if (obj == null) return null;

            Type t = obj.GetType();
            object newObject = null;

            object[] args;
            ConstructorInfo[] infos = t.GetConstructors(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);
            if (infos == null || infos.Length==0)
                throw new InvalidOperationException("Cant find any public constructor for " + t.Name);

            foreach (ConstructorInfo ci in infos)
            {
                // The trial object only proves that this constructor can reproduce obj from its
                // properties. Its arguments are copied below and the constructor is called again,
                // so the result does not reuse obj's argument objects directly.
                newObject = TryRecreateObject(ci, obj, out args);

                if (newObject != null && graphObjectsEqual(newObject, obj))
                {
                    object[] realArgs = new object[args.Length];
                    // Each argument is copied by kind: null stays null, an Item is recreated
                    // recursively, and primitives, enums and Color are kept as they are. A
                    // Series's AnnotationsCollection becomes a new collection of recreated
                    // annotations, any other ICloneable is cloned, and any other type stops the
                    // copy with an exception.
                    for (int j = 0; j < args.Length; j++)
                    {
                        object arg = args[j];
                        if (arg == null)
                            realArgs[j] = null;
                        else
                            if (arg is Item)
                            {
                                realArgs[j] = RecreateObject(arg);
                            }
                            else
                                if (arg.GetType().IsPrimitive || arg.GetType().IsEnum || arg is Color)
                                {
                                    realArgs[j] = arg;
                                }
                                else
                                    if (arg is AnnotationsCollection && obj is Series)
                                    {
                                        AnnotationsCollection oldAnnotations = (AnnotationsCollection)arg;
                                        AnnotationsCollection newAnnotations = new AnnotationsCollection();
                                        foreach (Annotation a in oldAnnotations)
                                            newAnnotations.Add((Annotation)RecreateObject(a));
                                        realArgs[j] = newAnnotations;
                                    }
                                    else
                                        if (arg is ICloneable)
                                        {
                                            realArgs[j] = ((ICloneable)arg).Clone();
                                        }
                                        else
                                            throw new InvalidOperationException("Style Cloning: Can't recreate object of type " + t.FullName + "\nDue to problems with argument of type " + arg.GetType().FullName);
                    }

                    newObject = ci.Invoke(realArgs);
                    return newObject;
                }
            }

            // Reached only when no trial result equals obj, including when every trial returned
            // null.
            if (obj is ICloneable)
                return ((ICloneable)obj).Clone();
            throw new InvalidOperationException("Can't recreate object of type " + obj.GetType()?.ToString());
        }


        // Создаёт новый объект с помощью определённого конструктора.
        // Выборка аргументов для конструктора осуществляется по совпадению названия аргумента с
        // названием доступного для чтения свойства. Если любой аргумент не удалось подобрать таким образом,
        // то возвращается null. 
        static private object TryRecreateObject(ConstructorInfo ci, object oldObject, out object[] args)
        {
            object newObject = null;
            ParameterInfo[] cp = ci.GetParameters();
            args = new object[cp.Length];

            PropertyInfo[] props = oldObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            
            for (int i = 0; i < cp.Length; i++)
            {
                string paramName = cp[i].Name;
                // Parameters are matched to properties by upper-casing the first letter with the
                // invariant culture, so parameter "lineColor" looks up property "LineColor". The
                // rest of the name must match exactly, or the constructor is rejected.
                paramName = paramName.Substring(0, 1).ToUpper(CultureInfo.InvariantCulture) + paramName.Substring(1);
                bool found = false;
                foreach (PropertyInfo pi in props)
                {
                    if (pi.Name == paramName)
                    {
                        args[i] = pi.GetValue(oldObject, null);
                        found = true;
                        break;
                    }
                }

                if (!found) // если не нашёлся маппинг между конструктором и свойствами объекта
                {          // то конструктор такого типа не подходит
                    return null;
                }
            }

            // устанавливает атрибут IsAttachable для всех IGraphItem в передаваемые в конструктор аргументы
            foreach (object item in args)
            {
                IGraphItem gi = item as IGraphItem;
                if (gi != null)
                    gi.IsAttachable = false;
            }

            try
            {
                // Exceptions of these four kinds are swallowed, leaving newObject null so that
                // RecreateObject moves on to its next constructor.
                newObject = ci.Invoke(args);
            }
            catch (MethodAccessException) { }
            catch (ArgumentException) { }
            catch (TargetInvocationException) { }
            catch (TargetParameterCountException) { }
            finally
            {
                // Sets IsAttachable to true, not back to its earlier value, on each IGraphItem
                // argument, even when the constructor threw.
                foreach (object item in args)
                {
                    IGraphItem ilc = item as IGraphItem;
                    if (ilc != null)
                        ilc.IsAttachable = true;
                }
            }

            return newObject;
        }

        public static PropertyInfo[] excludeProperties(PropertyInfo[] properties, string[] propertiesToExclude)
        {
            List<PropertyInfo> pl = new List<PropertyInfo>(properties);
            var pd1 = new HashSet<string>(propertiesToExclude);
            // Walks backwards so RemoveAt does not shift positions still to be visited. Exclusion
            // names not present are ignored, and the input array is not modified.
            for (int i = pl.Count - 1; i >= 0; i--)
            {
                if (pd1.Contains(pl[i].Name)) pl.RemoveAt(i);
            }
            return pl.ToArray();
        }

        public static PropertyDescriptorCollection excludeProperties(PropertyDescriptorCollection allProperties, params string[] propertiesToExclude)
        {
            // Builds a new collection instead of editing allProperties, keeping the order of the
            // descriptors that remain.
            List<PropertyDescriptor> pl = new List<PropertyDescriptor>();
            var pd1 = new HashSet<string>(propertiesToExclude);
            foreach (PropertyDescriptor pd in allProperties)
            {
                if (!pd1.Contains(pd.Name)) pl.Add(pd);
            }
            return new PropertyDescriptorCollection(pl.ToArray());
        }

        // Метод, выбрасывающий из списка из класса TypeDescriptor значения атрибутов,
        // которые  не валидны в контексте данной ситуации  (PropertyDescriptor.IsValid = false)
        public static System.ComponentModel.TypeConverter.StandardValuesCollection 
            filterStandardValuesByValidity(ITypeDescriptorContext context, TypeConverter converter, System.ComponentModel.TypeConverter.StandardValuesCollection valuesCollection)
        {
            ArrayList returnList = new ArrayList();

            foreach (object value in valuesCollection)
            {
                // A value is kept only if the converter's IsValid accepts it in this context, so
                // the result is the input order minus rejected entries.
                if (converter.IsValid(context, value)) returnList.Add(value);   
            }
            return new System.ComponentModel.TypeConverter.StandardValuesCollection(returnList);
        }
	}
}
