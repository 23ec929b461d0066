using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Атрибут добавляет необходимую информацию в описание свойства, используемого в визуальном и текстуальном
	/// редакторах свойств.
	/// Атрибут влияет только на данные свойства, в котором он указывается.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
	public sealed class ShadowPropertyAttribute : Attribute
	{
		/// <summary>
		/// Создает объект атрибута и добавляет необходимую информацию в описание свойства.
		/// </summary>
		/// <param name="displayName">Имя свойства.</param>
		/// <param name="description">Описание назначения свойства.</param>
		/// <example>
		///public class My
		///{
		///    [ShadowProperty("My First Property", "Description of my first property.")]
		///    public int MyProperty { get; set; }
		///}
		/// </example>
		public ShadowPropertyAttribute(String displayName, String description)
		{
			// The text is treated as a resource key first; when no resource matches, the text
			// itself is used, so plain literals work as well.
			this.DisplayName = Resources.Ddr.Resources.ResourceManager.GetString(displayName) ?? displayName;
			this.Description = Resources.Ddr.Resources.ResourceManager.GetString(description) ?? description;
		}

		public ShadowPropertyAttribute(String displayName, String description, bool useTransaction)
		{
			this.DisplayName = Resources.Ddr.Resources.ResourceManager.GetString(displayName) ?? displayName;
			this.Description = Resources.Ddr.Resources.ResourceManager.GetString(description) ?? description;
            // Only this overload sets UseTransaction; the two-argument form leaves it false.
            this.UseTransaction = useTransaction;
		}

		/// <summary>
		/// Название свойства.
		/// </summary>
		public string DisplayName { get; }

		/// <summary>
		/// Описание назначения свойства.
		/// </summary>
		public string Description { get; }

		/// <summary>
		/// Флаг использования транзакции при присваивании значений свойства.
		/// </summary>
		internal bool UseTransaction { get; }
	}

	/// <summary>
	/// Атрибут, определяющий, какому стилю строки свойства (визуальный и текстуальный редакторы)
	/// соответствует поле в <see cref="GrapeCity.ActiveReports.Design.DdrDesigner.Designers.EvaluationDesigner"/>.
	/// Атрибут указывается у тех полей <see cref="GrapeCity.ActiveReports.Design.DdrDesigner.Designers.EvaluationDesigner"/>,
	/// по которым будут формироваться строки свойств. 
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
	public sealed class StyleAttribute : Attribute
	{
		private Styles style;

		/// <summary>
		/// Создает объект атрибута.
		/// </summary>
		/// <param name="style">Стиль присваиваемой строки свойства (визуальный и текстуальный редакторы).</param>
		public StyleAttribute(Styles style)
		{
			this.style = style;
		}

		/// <summary>
		/// Стиль присваиваемой строки свойства (визуальный и текстуальный редакторы).
		/// </summary>
		public Styles Style
		{
			get { return style; }
			set { style = value; }
		}
	}

	/// <summary>
	/// Атрибут определяет, что метод соответствует новой команде в меню.
	/// Атрибут указывается для методов, соответствующих командам меню.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = true)]
	public class UICommandAttribute : Attribute
	{
		//Состояние команды "Отображается".
		private readonly bool isVisible;

		//Состояние "Включена".
		private readonly bool isLatched;

		//Строка, в которой указано имя метода, вызываемого после того, как редактор
		//определил текущее состояние команды.
		private readonly string upateStatusCallbackName;

		//Имя команды.
		private readonly string name;

		//Отображаемое имя команды.
		private readonly string displayName;

		//Идентификатор GUID группы, которой принадлежит команда.
		private readonly Guid commandGuid;

		//Идентификатор команды.
		private readonly int commandId;

		/// <summary>
		/// Создает объект атрибута.
		/// </summary>
		/// <param name="commandGuidString">Идентификатор GUID группы, которой принадлежит команда.</param>
		/// <param name="commandId">Идентификатор команды.</param>
		public UICommandAttribute(string commandGuidString, int commandId)
			: this(commandGuidString, commandId, string.Empty)
		{
		}

		/// <summary>
		/// Создает объект атрибута.
		/// </summary>
		/// <param name="commandGuidString">Идентификатор GUID группы, которой принадлежит команда.</param>
		/// <param name="commandId">Идентификатор команды.</param>
		/// <param name="upateStatusCallbackName">Имя метода, вызываемого после того, как редактор
		/// определил текущее состояние команды.</param>
		public UICommandAttribute(string commandGuidString, int commandId, string upateStatusCallbackName)
			: this(commandGuidString, commandId, string.Empty, string.Empty, true, false, upateStatusCallbackName)
		{
		}

		/// <summary>
		/// Создает объект атрибута.
		/// </summary>
		/// <param name="commandGuidString">Идентификатор GUID группы, которой принадлежит команда.</param>
		/// <param name="commandId">Идентификатор команды.</param>
		/// <param name="name">Имя команды.</param>
		/// <param name="displayName">Отображаемое имя команды.</param>
		/// <param name="isVisible">Состояние команды "Отображается".</param>
		/// <param name="isLatched">Состояние "Включена".</param>
		/// <param name="upateStatusCallbackName">Имя метода, вызываемого после того, как редактор
		/// определил текущее состояние команды.</param>
		public UICommandAttribute(string commandGuidString, int commandId, string name, string displayName, bool isVisible,
			bool isLatched, string upateStatusCallbackName)
		{
			// The GUID string is parsed right away, so a malformed string makes the attribute
			// throw when it is read through reflection.
			this.commandGuid = new Guid(commandGuidString);
			this.commandId = commandId;
			this.name = name;
			this.displayName = displayName;
			this.upateStatusCallbackName = upateStatusCallbackName;
			// The shorter overloads make the command visible and not latched, with empty name and
			// display name.
			this.isVisible = isVisible;
			this.isLatched = isLatched;
		}

		/// <summary>
		/// Состояние команды "Отображается".
		/// </summary>
		public bool Visible
		{
			get { return isVisible; }
		}

		/// <summary>
		/// Состояние "Включена".
		/// </summary>
		public bool Latched
		{
			get { return isLatched; }
		}

		/// <summary>
		/// Имя метода, вызываемого после того, как редактор определил текущее состояние команды.
		/// </summary>
		public string UpateStatusCallbackName
		{
			get { return upateStatusCallbackName; }
		}

		/// <summary>
		/// Имя команды.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Отображаемое имя команды.
		/// </summary>
		public string DisplayName
		{
			get { return displayName; }
		}

		/// <summary>
		/// Идентификатор GUID группы, которой принадлежит команда.
		/// </summary>
		public Guid CommandGuid
		{
			get { return commandGuid; }
		}

		/// <summary>
		/// Идентификатор команды.
		/// </summary>
		public int CommandId
		{
			get { return commandId; }
		}
	}

	/// <summary>
	/// Атрибут похож на <see cref="UICommandAttribute"/>, но предназначен для создания закрытой команды в меню.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = true)]
	internal sealed class UICustomCommandAttribute : UICommandAttribute
	{
#pragma warning disable CS0414
		//Идентификатор родительской команды.
		private readonly int _parentCommandId;
#pragma warning restore CS0414

		/// <summary>
		/// Создает объект атрибута.
		/// </summary>
		/// <param name="commandId">Идентификатор создаваемой команды.</param>
		/// <param name="displayName">Отображаемое имя создаваемой команды.</param>
		public UICustomCommandAttribute(int commandId, string displayName)
			: this(0, commandId, displayName, true, string.Empty)
		{ }

		/// <summary>
		/// Создает объект атрибута.
		/// </summary>
		/// <param name="commandId">Идентификатор создаваемой команды.</param>
		/// <param name="displayName">Отображаемое имя создаваемой команды.</param>
		/// <param name="visible">Отображать ли создаваемую команду в меню.</param>
		/// <param name="upateStatusCallbackName">Имя методы, вызываемого после того, как редактор,
		/// определил текущее состояние команды.</param>
		public UICustomCommandAttribute(int commandId, string displayName, bool visible, string upateStatusCallbackName)
			: this(0, commandId, displayName, visible, upateStatusCallbackName)
		{ }

		/// <summary>
		/// Создает объект атрибута.
		/// </summary>
		/// <param name="parentCommandId">Идентификатор родительской команды.</param>
		/// <param name="commandId">Идентификатор создаваемой команды.</param>
		/// <param name="displayName">Отображаемое имя создаваемой команды.</param>
		public UICustomCommandAttribute(int parentCommandId, int commandId, string displayName)
			: this(parentCommandId, commandId, displayName, true, string.Empty)
		{ }

		/// <summary>
		/// Создает объект атрибута.
		/// </summary>
		/// <param name="parentCommandId">Идентификатор родительской команды.</param>
		/// <param name="commandId">Идентификатор создаваемой команды.</param>
		/// <param name="displayName">Отображаемое имя создаваемой команды.</param>
		/// <param name="visible">Отображать ли создаваемую команду в меню.</param>
		/// <param name="updateStatusCallbackName">Имя метода, вызываемого после того, как редактор
		/// определил текущее состояние команды.</param>
		public UICustomCommandAttribute(int parentCommandId, int commandId, string displayName, bool visible,
			string updateStatusCallbackName)
			: base("4185e988-b212-48ce-af52-bb4b0d023dd0", commandId, null, displayName, visible, false, updateStatusCallbackName)
		{
			// Custom commands always use one fixed command group GUID and a null name, and are
			// never latched; a parent id of zero means no parent was given.
			_parentCommandId = parentCommandId;
		}
#pragma warning disable CS3008
		/// <summary>
		/// Идентификатор родительской команды.
		/// </summary>
		public int ParentCommandId
		{
			get { return _parentCommandId; }
		}
#pragma warning restore CS3008
	}

	/// <summary>
	/// Атрибут сообщает интегрированной среде разработчика, какое изображение следует использовать в качестве
	/// пиктограммы для команды, созданной с помощью <see cref="UICustomCommandAttribute"/>.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
	internal sealed class UICustomCommandImageAttribute : Attribute
	{
		//Тип класста-ресурса, содержащего изображение.
		private readonly Type _resourceLocator;

		//Строка, содержащая имя изображения.
		private readonly string _imageName;

		//Прозрачный цвет изображения.
		private readonly Color _transparentColor;

		/// <summary>
		/// Создает объект атрибута.
		/// </summary>
		/// <param name="resourceLocator">Тип класста-ресурса, содержащего изображение.</param>
		/// <param name="imageName">Строка, содержащая имя изображения.</param>
		public UICustomCommandImageAttribute(Type resourceLocator, string imageName)
			: this(resourceLocator, imageName, "Transparent")
		{ }

		/// <summary>
		/// Создает объект атрибута.
		/// </summary>
		/// <param name="resourceLocator">Тип класста-ресурса, содержащего изображение.</param>
		/// <param name="imageName">Строка, содержащая имя изображения.</param>
		/// <param name="transparentColor">Прозрачный цвет изображения.</param>
		public UICustomCommandImageAttribute(Type resourceLocator, string imageName, string transparentColor)
		{
			// Both arguments are checked for null here, so the getters never return null.
			if (resourceLocator == null)
			{
				throw new ArgumentNullException("resourceLocator");
			}
			if (imageName == null)
			{
				throw new ArgumentNullException("imageName");
			}
			_resourceLocator = resourceLocator;
			_imageName = imageName;
			// The colour string is parsed with HTML colour rules, so named colours such as
			// "Transparent" and hex forms are accepted, and an unrecognised string throws.
			_transparentColor = ColorTranslator.FromHtml(transparentColor);
		}

		/// <summary>
		/// Тип класста-ресурса, содержащего изображение.
		/// </summary>
		public Type ResourceLocator
		{
			get { return _resourceLocator; }
		}

		/// <summary>
		/// Строка, содержащая имя изображения.
		/// </summary>
		public string ImageResourceName
		{
			get { return _imageName; }
		}

		/// <summary>
		/// Прозрачный цвет изображения.
		/// </summary>
		public Color TransparentColor
		{
			get { return _transparentColor; }
		}
	}

	/// <summary>
	/// Атрибут, указывающий какие единицы измерения длины (point, cm и других) используются
	/// в данном свойстве свойства строки диалогового окна свойств отчетов (визуальный редактор).
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	internal sealed class DefaultLengthUnitAttribute : Attribute
	{
		//Единица измерения длины свойства.
		private readonly string _defaultUnit;

		/// <summary>
		/// Создает объект атрибута.
		/// </summary>
		/// <param name="defaultUnit">Единица измерения длины свойства.</param>
		public DefaultLengthUnitAttribute(string defaultUnit)
		{
			// An empty string is accepted; only null is rejected.
			if (defaultUnit == null)
			{
				throw new ArgumentNullException("defaultUnit");
			}
			_defaultUnit = defaultUnit;
		}

		/// <summary>
		/// Единица измерения длины свойства.
		/// </summary>
		public string DefaultUnit
		{
			get { return _defaultUnit; }
		}
	}

	/// <summary>
	/// Атрибут, уточняющий набор допустимых типов данных в <see cref="System.Drawing.Image"/>,
	///	визуализация которых возможна в свойстве строки диалогового окна свойств отчетов (визуальный редактор).
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	internal sealed class ImageVisualizerAttribute : Attribute
	{
		//Набор допустимых типов данных в System.Drawing.Image.
		private readonly System.Type[] _allowItemTypes;

		/// <summary>
		/// Набор допустимых типов данных в <see cref="System.Drawing.Image"/>,
		///	визуализация которых возможна в свойстве строки диалогового окна свойств отчетов (визуальный редактор).
		/// </summary>
		public System.Type[] AllowTypes
		{
			get { return _allowItemTypes; }
		}

		/// <summary>
		/// Создает объект атрибута.
		/// </summary>
		/// <param name="allowItemTypes">Набор допустимых типов.</param>
		public ImageVisualizerAttribute(System.Type[] allowItemTypes)
		{
			// A parameterless instance leaves AllowTypes null, so readers must handle null
			// separately from an empty array.
			this._allowItemTypes = allowItemTypes;
		}

		/// <summary>
		/// Создает объект атрибута.
		/// </summary>
		public ImageVisualizerAttribute()
		{
		}
	}

	/// <summary>
	/// Атрибут, указывающий на необходимость и форматирования введенного значения в редакторе свойства.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	internal sealed class ForceConvertAttribute: Attribute
	{
		/// <summary>
		/// Необходимость форматирования.
		/// </summary>
		public bool ForceConvert { get; private set; }

		/// <summary>
		/// Создает объект атрибута.
		/// </summary>
		/// <param name="forceConvert">Необходимость форматирования.</param>
		public ForceConvertAttribute(bool forceConvert)
		{
			ForceConvert = forceConvert;
		}
	}

	/// <summary>
	/// Атрибут, уточняющий набор допустимых типов данных в <see cref="System.Drawing.Color"/>,
	///	визуализация которых возможна в свойстве строки диалогового окна свойств отчетов (визуальный редактор).
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	internal sealed class ColorVisualizerAttribute : Attribute
	{
		//Набор допустимых типов данных в System.Drawing.Color.
		private readonly System.Type[] _allowItemTypes;

		/// <summary>
		/// Набор допустимых типов данных в <see cref="System.Drawing.Color"/>,
		///	визуализация которых возможна в свойстве строки диалогового окна свойств отчетов (визуальный редактор).
		/// </summary>
		public System.Type[] AllowTypes
		{
			get { return _allowItemTypes; }
		}

		/// <summary>
		/// Создает объект атрибута.
		/// </summary>
		/// <param name="allowItemTypes">Набор допустимых типов.</param>
		public ColorVisualizerAttribute(System.Type[] allowItemTypes)
		{
			// As with the image attribute, the parameterless constructor leaves AllowTypes null.
			this._allowItemTypes = allowItemTypes;
		}
		/// <summary>
		/// Создает объект атрибута.
		/// </summary>
		public ColorVisualizerAttribute()
		{
		}
	}

	/// <summary>
	/// Атрибут, уточняющий поведение редактора выражений для свойства.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	internal sealed class ExpressionEditorAttribute : Attribute
	{
		//Показывать ли значение введенного выражения в редакторе свойства.
		private readonly bool _showEditorValue = true;

		/// <summary>
		/// Показывать ли значение введенного выражения в редакторе свойства.
		/// </summary>
		public bool ShowEditorValue
		{
			get { return _showEditorValue; }
		}

		//Заполнять ли список констант в редакторе выражения.
		private readonly bool _fillConstants = true;

		/// <summary>
		/// Заполнять ли список констант в редакторе выражения.
		/// </summary>
		public bool FillConstants
		{
			get { return _fillConstants; }
		}

		/// <summary>
		/// Создает объект атрибута.
		/// </summary>
		/// <param name="showEditorValue">Показывать ли значение введенного выражения в редакторе свойства.</param>
		public ExpressionEditorAttribute(bool showEditorValue)
		{
			_showEditorValue = showEditorValue;
		}

		/// <summary>
		/// Создает объект атрибута.
		/// </summary>
		/// <param name="showEditorValue">Показывать ли значение введенного выражения в редакторе свойства.</param>
		/// <param name="fillConstants">Заполнять ли список констант в редакторе выражения.</param>
		public ExpressionEditorAttribute(bool showEditorValue, bool fillConstants)
			: this(showEditorValue)
		{
			_fillConstants = fillConstants;
		}
	}
}
