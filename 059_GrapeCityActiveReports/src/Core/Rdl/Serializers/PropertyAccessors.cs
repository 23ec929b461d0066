/*
 * Turns property-access lambdas into getter and setter delegates, finding the named public
 * property by reflection. Where a property has no usable setter, the setter delegate fills the
 * object the property already holds instead of replacing it.
 */
using System;
using System.Collections;
using System.Linq.Expressions;
using System.Reflection;
namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
 internal static class PropertyAccessors
 {
 public static Func<TObj,TProp> ConvertToGetter<TObj,TProp>(this Expression<Func<TObj,TProp>> getter)
 {
  // Only a bare member access works here; any other lambda body makes this cast throw.
  string propertyName=((MemberExpression)getter.Body).Member.Name;
  PropertyInfo propertyInfo=typeof(TObj).GetProperty(propertyName);
  MethodInfo getMethod=null;getMethod=propertyInfo?.GetMethod;
  // If TObj has no public property of that name, or it lacks a get accessor, the compiled lambda
  // is used instead.
  if(getMethod==(MethodInfo)null){return getter.Compile();}
  return delegate(TObj target){return(TProp)getMethod.Invoke(target,null);};
 }
 public static Action<TObj,TProp> ConvertToSetter<TObj,TProp>(this Expression<Func<TObj,TProp>> getter)
 {
  string propertyName=((MemberExpression)getter.Body).Member.Name;
  PropertyInfo property;property=typeof(TObj).GetProperty(propertyName);
  // Properties with no setter or a private one get a delegate that merges into the existing
  // instance and ignores null values.
  if(property?.SetMethod==(MethodInfo)null||(property?.SetMethod.IsPrivate??false))
  {
   Func<TObj,TProp> getterFn=ConvertToGetter(getter);
   return delegate(TObj target,TProp value)
   {
   if(value!=null)
   {
    TProp val=getterFn(target);
    IList list=val as IList;
    if(list!=null)
    {
     // Items are appended, so the existing contents of the list are kept.
     foreach(object item in (IEnumerable)value)
     {
      list.Add(item);
     }
    }
    else if(val!=null)
    {
     CopyPropertiesTo(value,val);
    }
   }
   };
  }
  return delegate(TObj target,TProp value){property.SetMethod.Invoke(target,new object[1]
  {
   value
  });};
 }
 public static void CopyPropertiesTo(this object fromObject, object toObject)
 {
  foreach(PropertyInfo item in toObject.GetType().GetProperties())
  { 
   PropertyInfo sourceProperty=fromObject.GetType().GetProperty(item.Name);
   if(sourceProperty!=(PropertyInfo)null&&sourceProperty.CanWrite)
   {
    item.SetValue(toObject,sourceProperty.GetValue(fromObject,null),null);
   }
  }
 }
 public static string GetPropertyName<TObject,TProperty>(this Expression<Func<TObject,TProperty>> getter)
 {
  return((MemberExpression)getter.Body).Member.Name;
 }
 }
}
