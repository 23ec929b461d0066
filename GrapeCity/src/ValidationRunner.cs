/*
 * Runs property validation by walking the call stack to find the calling property setter, building
 * a validator from the ValidatorAttribute on that property, and passing the value through the
 * validator's "validate" method. ValidateCaller drives the flow: CreateValidator reads the
 * attribute, FindMatchingConstructor picks a constructor, and ConvertValue converts the attribute
 * arguments, the incoming value and the validator's result between lists, enums, ints and doubles.
 * Two small holder classes follow: one pairs a plugin with a flag, the other bundles a width, an
 * overflow mode and a multi-line metrics result.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using GrapeCity.DataVisualization.Chart;

internal class ValidationRunner
{
    /// <summary>
    /// 验证器
    /// </summary>
    public static T ValidateCaller<T>(T value, object target, bool forceFirstArgument)
    {
        System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(false);
        object validator = null;
        System.Reflection.MethodBase method = null;
        // Frame 0 is this method and frame 1 its direct caller, so only frames 2 to 5 are
        // searched. The setter must therefore be two to five frames up, and with fewer than three
        // frames the loop does not run.
        int frameLimit = Math.Min(6, stackTrace.FrameCount);
        for (int frameIndex = 2; frameIndex < frameLimit; ++frameIndex)
        {
            method = stackTrace.GetFrame(frameIndex).GetMethod();
            validator = CreateValidator(method, forceFirstArgument);
            if (validator != null)
            {
                // CreateValidator returns non-null only for names starting with "set_", so this
                // strips that prefix to give the property name.
                string propertyName = method.Name.Substring(4);
                MethodInfo validateMethod = validator.GetType().GetMethod("validate");
                // The value is converted to the type of validate's first parameter and called with
                // the property name and target. The result is then converted back to the setter's
                // parameter type, which is the property's type.
                return (T)ConvertValue(validateMethod.Invoke(validator, new object[] { ConvertValue(value, validateMethod.GetParameters()[0].ParameterType), propertyName, target }), method.GetParameters()[0].ParameterType);
            }
        }
        // When no searched frame is a setter with a validator, the value is returned unchanged.
        return value;
    }

    /// <summary>
    /// 获取验证器
    /// </summary>
    /// <param name="member">属性的元数据</param>
    private static object CreateValidator(System.Reflection.MemberInfo member, bool forceFirstArgument)
    {
        string name = member.Name;
        // Anything other than a property setter yields no validator; for example, "set_Width"
        // continues with the property name "Width".
        if (!name.StartsWith("set_"))
        {
            return null;
        }
        name = name.Substring(4);
        Attribute attribute = member.DeclaringType.GetProperty(name).GetCustomAttribute(typeof(ValidatorAttribute));
        if (attribute == null)
        {
            return null;
        }
        var validatorAttribute = (ValidatorAttribute)attribute;
        var constructor = FindMatchingConstructor(validatorAttribute.ValidatorType, validatorAttribute.ValidatorArguments);
        var parameters = constructor.GetParameters();
        // Attribute arguments are converted to the constructor's parameter types by position.
        var arguments = new List<object>(validatorAttribute.ValidatorArguments);
        for (int index = 0; index < arguments.Count; index++)
        {
            arguments[index] = ConvertValue(arguments[index], parameters[index].ParameterType);
        }
        if (arguments.Count < parameters.Length)
        {
            // Missing trailing parameters take their declared defaults; for example, two attribute
            // arguments and a three-parameter constructor give the third parameter its default
            // value.
            for (int index = arguments.Count; index < parameters.Length; index++)
            {
                arguments.Add(parameters[index].DefaultValue);
            }
        }
        if (forceFirstArgument)
        {
            // When forced, the first constructor argument becomes true whatever the attribute
            // supplied.
            arguments[0] = true;
        }
        return constructor.Invoke(arguments.ToArray());
    }

    /// <summary>
    /// 获取类型相应的隐式构造函数
    /// </summary>
    /// <returns>构造函数信息</returns>
    /// <param name="type">类型</param>
    public static System.Reflection.ConstructorInfo FindMatchingConstructor(System.Type type, object[] arguments)
    {
        System.Reflection.ConstructorInfo[] constructors = type.GetConstructors();
        // The first public constructor is the fallback when no constructor matches the arguments.
        System.Reflection.ConstructorInfo result = constructors[0];
        if (constructors.Length <= 1)
        {
            return result;
        }
        // The first constructor with the same parameter count and exactly equal parameter types is
        // chosen; a subclass or boxed-compatible argument type does not count as a match.
        for (int constructorIndex = 0; constructorIndex < constructors.Length; ++constructorIndex)
        {
            System.Reflection.ConstructorInfo constructor = constructors[constructorIndex];
            System.Reflection.ParameterInfo[] parameters = constructor.GetParameters();
            if (parameters.Length != arguments.Length)
            {
                continue;
            }
            bool matches = true;
            for (int parameterIndex = 0; parameterIndex < parameters.Length; parameterIndex++)
            {
                // A null argument matches any parameter type; otherwise the parameter type is
                // compared with the argument's type.
                if (arguments[parameterIndex] != null && !parameters[parameterIndex].ParameterType.Equals(arguments[parameterIndex].GetType()))
                {
                    matches = false;
                    break;
                }
            }
            if (matches)
            {
                result = constructor;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// 判断是否是枚举作或者是可空的枚举作
    /// </summary>
    /// <returns>验证结果</returns>
    /// <param name="type">待验证枚举值的类型</param>
    /// <remarks>可空类型</remarks>
    public static bool HasUnderlyingType(System.Type type)
    {
        return GetUnderlyingValueType(type) != null;
    }

    /// <summary>
    /// 获取枚举值类型
    /// </summary>
    /// <returns>枚举值的类型</returns>
    /// <param name="type">待验证枚举值的类型</param>
    public static System.Type GetUnderlyingValueType(System.Type type)
    {
        // Returns the enum type itself, or the enum wrapped in Nullable; a non-enum type such as
        // int? gives null.
        if (type.IsEnum)
        {
            return type;
        }
        System.Type underlyingType = System.Nullable.GetUnderlyingType(type);
        if (underlyingType != null && underlyingType.IsEnum)
        {
            return underlyingType;
        }
        return null;
    }

    /// <summary>
    /// 格式化参数
    /// </summary>
    /// <param name="value">参数实例</param>
    /// <param name="targetType">参数类型</param>
    public static object ConvertValue(object value, System.Type targetType)
    {
        // A null value passes through unconverted.
        if (value == null)
        {
            return null;
        }
        if (targetType != value.GetType())
        {
            System.Collections.IList list = value as System.Collections.IList;
            if (list != null)
            {
                // A list whose type differs from the target is copied into a new target instance
                // made with its parameterless constructor, and each element is added unconverted
                // through the target's Add method.
                object converted = System.Activator.CreateInstance(targetType);
                System.Reflection.MethodInfo addMethod = targetType.GetMethod("Add");
                for (int index = 0; index < list.Count; ++index)
                {
                    addMethod.Invoke(converted, new object[] { list[index] });
                }
                return converted;
            }
        }
        if (HasUnderlyingType(targetType) && value is int)
        {
            // An int becomes the enum member with that numeric value, for both plain and nullable
            // enum targets.
            return System.Enum.ToObject(GetUnderlyingValueType(targetType), (int)value);
        }
        if (HasUnderlyingType(value.GetType()) && (targetType == typeof(int) || targetType == typeof(int?)))
        {
            // An enum or nullable enum value becomes its integer value when an int or int? is
            // wanted.
            return Convert.ToInt32(value);
        }
        if ((targetType == typeof(double) || targetType == typeof(double?)) && value is int)
        {
            // An int widens to double; for example, 3 becomes 3.0.
            return (double)(int)value;
        }
        if ((targetType == typeof(int) || targetType == typeof(int?)) && value is double)
        {
            // Convert.ToInt32 rounds to the nearest integer, with ties going to the even number;
            // for example, 2.5 gives 2 and 3.5 gives 4.
            return Convert.ToInt32((double)value);
        }
        // Other combinations are returned as they are, so any remaining type mismatch shows up in
        // the caller's cast or reflective call.
        return value;
    }
}

/// <summary>
/// Holds a plugin and a flag, both set only through the constructor and exposed through properties
/// whose setters are private.
/// </summary>
internal class PluginModelAdapter : IPluginModel
{
    private IPlugin plugin;

    private bool withoutOption;

    public PluginModelAdapter(IPlugin plugin, bool withoutOption)
    {
        _plugin = plugin;
        _withoutOption = withoutOption;
    }

    /// <summary>
    /// 插件
    /// </summary>
    public IPlugin _plugin
    {
        get { return plugin; }
        private set { plugin = value; }
    }

    /// <summary>
    /// 是否不覆盖选项
    /// </summary>
    public bool _withoutOption
    {
        get { return withoutOption; }
        private set { withoutOption = value; }
    }
}

/// <summary>
/// Bundles a width, an overflow mode and a multi-line metrics result; all three are set once by the
/// constructor.
/// </summary>
internal class TextLayoutMetrics
{
    public double Width { get; private set; }

    /// <summary>
    /// Gets the TextOverflow of the string
    /// </summary>
    public GrapeCity.DataVisualization.Options.TextOverflow Overflow { get; private set; }

    /// <summary>
    /// Gets the metrics result of the string
    /// </summary>
    public GrapeCity.DataVisualization.Chart.IMultiLineStringMetricsResult Metrics { get; private set; }

    public TextLayoutMetrics(double width, GrapeCity.DataVisualization.Options.TextOverflow textOverflow, GrapeCity.DataVisualization.Chart.IMultiLineStringMetricsResult multiLineStringMetricsResult)
    {
        Width = width;
        Overflow = textOverflow;
        Metrics = multiLineStringMetricsResult;
    }
}
