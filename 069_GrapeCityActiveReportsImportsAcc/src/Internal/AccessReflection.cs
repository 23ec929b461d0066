using System;
using System.Globalization;
using System.Reflection;

namespace GrapeCity.ActiveReports.Imports.Access.Internal
{
    /// <summary>
    /// The COM APIs for Access work through IDispatch which does late binding. The techniques to use
    /// IDispatch from COM by adding the APIs into the Type library is erroneous & for all practical purpose
    /// not achievable.
    /// THis class has static methods to communicate with COM components using late prebinding which exposes
    /// only IDispatch.
    /// </summary>
    internal class AccessReflection
    {
        #region GetProperty

        /// <summary>
        /// API to get the property value for provided property name & object.
        /// </summary>
        /// <param name="propName">Name of the property.</param>
        /// <param name="obj">The COM object instance in context.</param>
        /// <returns>Property value for the provided object and property name.</returns>
        /// <exception cref="AccessWrapper.AccessWrapperException">Thrown when unable to get the property value.</exception>
        public static object GetProperty(object obj, string propName)
        {
            try
            {
                // All members are bound by name at run time through IDispatch. IgnoreCase lets
                // callers skip matching the exact COM member casing.
                return obj.GetType().InvokeMember(propName,
                    (BindingFlags.GetProperty | BindingFlags.IgnoreCase),
                    Type.DefaultBinder, obj, null, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                // Every failure, including one from a null obj, is wrapped in
                // AccessWrapperException, which callers such as IsThereSection treat as an
                // expected outcome. A null obj throws again here while the message is being built.
                throw new AccessWrapper.AccessWrapperException(
                    ResourceMessages.GetMessage(ResourceMessages.ResourceId.UnavailableBasicProperty,
                    propName, obj.GetType().FullName), ex);
            }
        }

        #endregion

        #region SetProperty

        /// <summary>
        /// API to set a property value for the provided object.
        /// </summary>
        /// <param name="obj">The COM object instance in context.</param>
        /// <param name="propName">Name of the property.</param>
        /// <param name="val">The value to be set.</param>
        /// <exception cref="AccessWrapper.AccessWrapperException">Thrown when unable to get the property value.</exception>
        public static void SetProperty(object obj, string propName, object val)
        {
            try
            {
                // Unlike the other helpers, this call passes no culture, so the current culture
                // applies to any conversion of val.
                obj.GetType().InvokeMember(propName,
                    (BindingFlags.SetProperty | BindingFlags.IgnoreCase),
                    Type.DefaultBinder, obj, new object[] { val });
            }
            catch (Exception ex)
            {
                throw new AccessWrapper.AccessWrapperException(
                    ResourceMessages.GetMessage(ResourceMessages.ResourceId.UnavailableBasicProperty,
                    propName, obj.GetType().FullName), ex);
            }
        }

        #endregion

        #region CallMethod

        /// <summary>
        /// Calls a parameterized method.
        /// </summary>
        /// <param name="baseObjName">The base object name.</param>
        /// <param name="obj">The COM object instance in context.</param>
        /// <param name="methodName">Method to be called.</param>
        /// <param name="parameters">The parameters to be setup</param>
        /// <returns>The method's output (if any)</returns>
        /// <exception cref="AccessWrapper.AccessWrapperException">Thrown when unable to get the method output.</exception>
        public static object CallMethod(string baseObjName, object obj, string methodName, object[] parameters)
        {
            try
            {
                // The error message names baseObjName instead of the runtime type, because for COM
                // objects the type is usually a generic wrapper.
                return obj.GetType().InvokeMember(methodName,
                    (BindingFlags.InvokeMethod | BindingFlags.IgnoreCase),
                    Type.DefaultBinder, obj, parameters, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new AccessWrapper.AccessWrapperException(
                    ResourceMessages.GetMessage(ResourceMessages.ResourceId.InaccessibleParameterizedMethod,
                    methodName, baseObjName), ex);
            }
        }

        /// <summary>
        /// Calls a parameterized method.
        /// </summary>
        /// <param name="obj">The COM object instance in context.</param>
        /// <param name="methodName">Method to be called.</param>
        /// <param name="parameters">The parameters to be setup</param>
        /// <returns>The method's output (if any)</returns>
        /// <exception cref="AccessWrapper.AccessWrapperException">Thrown when unable to set the method output.</exception>
        public static object CallMethod(object obj, string methodName, object[] parameters)
        {
            try
            {
                return obj.GetType().InvokeMember(methodName,
                    (BindingFlags.InvokeMethod | BindingFlags.IgnoreCase),
                    Type.DefaultBinder, obj, parameters, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new AccessWrapper.AccessWrapperException(
                    ResourceMessages.GetMessage(ResourceMessages.ResourceId.InaccessibleParameterizedMethod,
                    methodName, obj.GetType().FullName), ex);
            }
        }

        /// <summary>
        /// Call's a method which has no return value and no parameters (basic method).
        /// </summary>
        /// <param name="obj">The COM object instance in context.</param>
        /// <param name="methodName">Method to be called</param>
        /// <exception cref="AccessWrapper.AccessWrapperException">Thrown when unable to set the method output.</exception>
        public static void CallMethod(object obj, string methodName)
        {
            try
            {
                obj.GetType().InvokeMember(methodName,
                    (BindingFlags.InvokeMethod | BindingFlags.IgnoreCase),
                    Type.DefaultBinder, obj, null, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new AccessWrapper.AccessWrapperException(
                    ResourceMessages.GetMessage(ResourceMessages.ResourceId.InaccessibleBasicMethod,
                    methodName, obj.GetType().FullName), ex);
            }
        }

        #endregion

        #region GetProperty (extended)

        /// <summary>
        /// API to get a parameterized property value.
        /// </summary>
        /// <param name="obj">The COM object instance in context.</param>
        /// <param name="propName">Name of the property.</param>
        /// <param name="args">parameters if any.</param>
        /// <returns>Property value for the provided object and property name.</returns>
        /// <exception cref="AccessWrapper.AccessWrapperException">Thrown when unable to get the property value.</exception>
        public static object GetProperty(object obj, string propName, object[] args)
        {

            try
            {
                return obj.GetType().InvokeMember(propName,
                    (BindingFlags.GetProperty | BindingFlags.IgnoreCase),
                    Type.DefaultBinder, obj, args, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new AccessWrapper.AccessWrapperException(
                    ResourceMessages.GetMessage(ResourceMessages.ResourceId.UnavailableParameterizedProperty,
                    propName, obj.GetType().FullName), ex);
            }
        }

        #endregion

        #region ClearSelection util
        /// <summary>
        /// Convenience method to clear selection from a screen object. This would
        /// clear selection from all controls.
        /// </summary>
        /// <param name="accessObject">Screen at work.</param>
        public static void ClearSelection(object accessObject)
        {
            //Get controls collection
            object ControlsCollection = GetProperty(accessObject, "Controls");
            // The COM Count comes back boxed. The cast assumes an Int32 and throws
            // InvalidCastException otherwise, which is not wrapped.
            int iControls = (int)GetProperty(ControlsCollection, "Count");

            //Clear selection of each control
            for (int i = 0; i < iControls; i++)
            {
                // Items are fetched by zero-based index, from 0 to Count-1.
                object accessControl = GetProperty(ControlsCollection, "Item", new object[] { i });
                // Only selected controls are written, which avoids a set call for each control
                // that is already unselected.
                if ((bool)GetProperty(accessControl, "InSelection"))
                    SetProperty(accessControl, "InSelection", false);
            }

        }
        #endregion

        #region Messages
        /// <summary>
        /// Error messages used by the reflection helpers.
        /// </summary>
        private class ResourceMessages
        {
            private ResourceMessages()
            {
            }

            /// <summary>
            /// Gets formatted message for the current UI culture.
            /// </summary>
            /// <param name="resourceId">Message identifier.</param>
            /// <param name="args">Format arguments.</param>
            /// <returns>Formatted message.</returns>
            internal static string GetMessage(ResourceId resourceId, params object[] args)
            {
                // Messages are formatted with the UI culture, while the COM calls themselves use
                // the invariant culture.
                return FormatMessage(CultureInfo.CurrentUICulture, resourceId, args);
            }

            private static string FormatMessage(CultureInfo culture, ResourceId resourceId, params object[] args)
            {
                string format;
                switch (resourceId)
                {
                    case ResourceId.UnavailableBasicProperty:
                        format = "The property {0} is not available in {1}.";
                        break;
                    case ResourceId.UnavailableParameterizedProperty:
                        format = "The parameterized property {0} of {1} could not be accessed.";
                        break;
                    case ResourceId.InaccessibleBasicMethod:
                        format = "The method {0} is not available in {1}.";
                        break;
                    case ResourceId.InaccessibleParameterizedMethod:
                        format = "The parameterized method {0} of {1} could not be accessed.";
                        break;
                    default:
                        // An unknown id gives an empty format, so the result is an empty string
                        // and the arguments are ignored.
                        format = "";
                        break;
                }
                // Each format expects two arguments. Fewer than two throws FormatException while
                // the wrapper exception is being built.
                return string.Format(culture, format, args);
            }

            /// <summary>
            /// Message identifiers.
            /// </summary>
            internal enum ResourceId
            {
                /// <summary>
                /// Explicit values keep the ids stable if members are reordered.
                /// </summary>
                UnavailableBasicProperty = 0,
                UnavailableParameterizedProperty = 1,
                InaccessibleBasicMethod = 2,
                InaccessibleParameterizedMethod = 3,
            }
        }
        #endregion
    }
}
