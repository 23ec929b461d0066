/// <summary>
///   A strongly-typed resource class, for looking up localized strings, etc.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal class ChartMessages {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal ChartMessages() {
    }

	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
	internal static global::System.Resources.ResourceManager GetResourceManager() {
		if (object.ReferenceEquals(resourceMan, null)) {
			resourceMan = new global::System.Resources.ResourceManager("GrapeCity.DataVisualization.Chart.Resources.GrapeCity.DataVisualization.Chart", typeof(ChartMessages).Assembly);
		}
		return resourceMan;
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo GetCulture() {
		return resourceCulture;
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static void SetCulture(global::System.Globalization.CultureInfo value) {
		resourceCulture = value;
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string AssertPrompt() {
		return GetResourceManager().GetString("AssertPrompt", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string BooleanRequired() {
		return GetResourceManager().GetString("BooleanRequired", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string CreateControlFailed() {
		return GetResourceManager().GetString("CreateControlFailed", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string DuplicatedRowColumn() {
		return GetResourceManager().GetString("DuplicatedRowColumn", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string FormatInvalid() {
		return GetResourceManager().GetString("FormatInvalid", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string FunctionExpected() {
		return GetResourceManager().GetString("FunctionExpected", resourceCulture);
	}

	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string GreaterThanOrEqualToNumberValueRequired() {
		return GetResourceManager().GetString("GreaterThanOrEqualToNumberValueRequired", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string HslColorRequired() {
		return GetResourceManager().GetString("HslColorRequired", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string IntegerValueRequired() {
		return GetResourceManager().GetString("IntegerValueRequired", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string InvalidArgument() {
		return GetResourceManager().GetString("InvalidArgument", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string InvalidRectangle() {
		return GetResourceManager().GetString("InvalidRectangle", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string InvalidRefParameter() {
		return GetResourceManager().GetString("InvalidRefParameter", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string LegalNumberValueRequired() {
		return GetResourceManager().GetString("LegalNumberValueRequired", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string LowerThanOrEqualToNumberValueRequired() {
		return GetResourceManager().GetString("LowerThanOrEqualToNumberValueRequired", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string MaxLessThanMin() {
		return GetResourceManager().GetString("MaxLessThanMin", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string MethodNotImplemented() {
		return GetResourceManager().GetString("MethodNotImplemented", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string MissingTemplatePart() {
		return GetResourceManager().GetString("MissingTemplatePart", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string NoMatchedPlace() {
		return GetResourceManager().GetString("NoMatchedPlace", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string None() {
		return GetResourceManager().GetString("None", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string NotEqual() {
		return GetResourceManager().GetString("NotEqual", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string NumberRequired() {
		return GetResourceManager().GetString("NumberRequired", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string OperationIsNotPermitted() {
		return GetResourceManager().GetString("OperationIsNotPermitted", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string OptionGraphViewport() {
		return GetResourceManager().GetString("OptionGraphViewport", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string OptionPrompt() {
		return GetResourceManager().GetString("OptionPrompt", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string OverlayStyleRequired() {
		return GetResourceManager().GetString("OverlayStyleRequired", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string ParsingXmlError() {
		return GetResourceManager().GetString("ParsingXMLError", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string PathAnnotationRequired() {
		return GetResourceManager().GetString("PathAnnotationRequired", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string PluginInvalidType() {
		return GetResourceManager().GetString("PluginInvalidType", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string PluginNull() {
		return GetResourceManager().GetString("PluginNull", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string PluginNullName() {
		return GetResourceManager().GetString("PluginNullName", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string PluginNullType() {
		return GetResourceManager().GetString("PluginNullType", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string PluginPrompt() {
		return GetResourceManager().GetString("PluginPrompt", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string PluginTypeExist() {
		return GetResourceManager().GetString("PluginTypeExist", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string PositiveIntegerExpected() {
		return GetResourceManager().GetString("PositiveIntegerExpected", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string PositiveNumberExpected() {
		return GetResourceManager().GetString("PositiveNumberExpected", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string PositiveOrZeroExpected() {
		return GetResourceManager().GetString("PositiveOrZeroExpected", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string RuntimePrompt() {
		return GetResourceManager().GetString("RuntimePrompt", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string StringRequired() {
		return GetResourceManager().GetString("StringRequired", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string StyleRequired() {
		return GetResourceManager().GetString("StyleRequired", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string TextStyleRequired() {
		return GetResourceManager().GetString("TextStyleRequired", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string TooManyPercent() {
		return GetResourceManager().GetString("TooManyPercent", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string TooManyPermill() {
		return GetResourceManager().GetString("TooManyPermill", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string UnexpectedEmptyArray() {
		return GetResourceManager().GetString("UnexpectedEmptyArray", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string UnexpectedEmptyString() {
		return GetResourceManager().GetString("UnexpectedEmptyString", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string UnexpectedLogBaseValue() {
		return GetResourceManager().GetString("UnexpectedLogBaseValue", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string UnexpectedNaNValue() {
		return GetResourceManager().GetString("UnexpectedNaNValue", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string UnexpectedNegativeValue() {
		return GetResourceManager().GetString("UnexpectedNegativeValue", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string UnexpectedNullValue() {
		return GetResourceManager().GetString("UnexpectedNullValue", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string UnexpectedValue() {
		return GetResourceManager().GetString("UnexpectedValue", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string UnexpectedValueType() {
		return GetResourceManager().GetString("UnexpectedValueType", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string UnitIntervalExpected() {
		return GetResourceManager().GetString("UnitIntervalExpected", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string WrongGradientPosition() {
		return GetResourceManager().GetString("WrongGradientPosition", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string WrongGraphJson() {
		return GetResourceManager().GetString("WrongGraphJson", resourceCulture);
	}
	
	[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static string WrongLegendMerge() {
		return GetResourceManager().GetString("WrongLegendMerge", resourceCulture);
	}
}
