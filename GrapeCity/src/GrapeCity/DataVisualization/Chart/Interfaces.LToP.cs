using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Linq;

using System.ComponentModel;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
using System.Collections;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// DataVisualization的渲染引擎元素，line
	/// </summary>
	public interface ILineRenderEngineElement : IRenderEngineElement
	{
		/// <summary>
		/// 开始点横坐标
		/// </summary>
		double x1 { get; }

		/// <summary>
		/// 开始点纵坐标
		/// </summary>
		double y1 { get; }

		/// <summary>
		/// 结束点横坐标
		/// </summary>
		double x2 { get; }

		/// <summary>
		/// 结束点纵坐标
		/// </summary>
		double y2 { get; }

		/// <summary>
		/// 线条
		/// </summary>
		double? strokeOpacity { get; set; }

		/// <summary>
		/// 线条
		/// </summary>
		IColor stroke { get; set; }

		/// <summary>
		/// 线条
		/// </summary>
		double? strokeWidth { get; set; }

		/// <summary>
		/// 线条
		/// </summary>
		string strokeDasharray { get; set; }

		/// <summary>
		/// 是否对线条应用缩放
		/// </summary>
		bool? scalingStroke { get; set; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// LineCartesianPointView与LineCartesianPointPairView渲染连接线的参数集合
	/// </summary>
	public interface ILineSegment
	{
		/// <summary>
		/// 当前要渲染的线段所包含的点的点集
		/// </summary>
		List<ISymbolPoint> _symbolPoints { get; }

		/// <summary>
		/// 当前数据点前面的数据点
		/// </summary>
		ISymbolPoint _prePoint { get; }

		/// <summary>
		/// 当前数据点后面的数据点
		/// </summary>
		ISymbolPoint _nextPoint { get; }

		/// <summary>
		/// 当前线段的样式
		/// </summary>
		IStyle _style { get; }
	}

	/// <summary>
	/// 用于构建折线或曲线分段的通用接口
	/// </summary>
	public interface ILineSegmentsBuilder<TSymbolPoint, TLineSegment>
		where TSymbolPoint : ISymbolPoint
		where TLineSegment : ILineSegment
	{
		/// <summary>
		/// 构建线段
		/// </summary>
		/// <param name="line">当前line所有的数据点构成的集合</param>
		/// <param name="lineAspect">折线或曲线的配置</param>
		/// <returns></returns>
		List<TLineSegment> _buildLineSegments(List<TSymbolPoint> line, LineAspect lineAspect);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 文本元素的metrics的结构
	/// </summary>
	public interface ILineStringMetricsResult : ICloneable<ILineStringMetricsResult>
	{
		/// <summary>
		/// 文本内容
		/// </summary>
		string text { get; }

		/// <summary>
		/// 文本尺寸
		/// </summary>
		ISize size { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// LineTo命令
	/// </summary>
	public interface ILineToPathCommand : IPathCommand, ICloneable<IPathCommand>, IEquatable<IPathCommand>
	{
		/// <summary>
		/// 终点横坐标
		/// </summary>
		double TargetX { get; }

		/// <summary>
		/// 终点纵坐标
		/// </summary>
		double TargetY { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// LineTransform相关信息索引
	/// </summary>
	public interface ILineTransformInfo : ITransformInfo, IEquatable<ITransformInfo>, ICloneable<ITransformInfo>
	{
		/// <summary>
		/// 开始位置
		/// </summary>
		/// <returns></returns>
		IPoint _getStart();

		/// <summary>
		/// 结束位置
		/// </summary>
		/// <returns></returns>
		IPoint _getEnd();

		/// <summary>
		/// 更新位置信息
		/// </summary>
		/// <param name="start">开始位置</param>
		/// <param name="end">结束位置</param>
		void _updateLocation(IPoint start, IPoint end);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 线性轴刻度策略
	/// </summary>
	public interface ILinearAxisScalePolicy : IAxisScalePolicy, IQueryInterface
	{
		/// <summary>
		/// 根据输入的最小值和最大值计算比例尺的最小值和最大值
		/// </summary>
		/// <param name="min">输入的最小值</param>
		/// <param name="max">输入的最大值</param>
		/// <returns>比例尺的最小值和最大值</returns>
		IDataDomain calculateMinMax(double? min, double? max);

		/// <summary>
		/// 根据自定义输入的最小值和最大值计算比例尺的最小值和最大值
		/// </summary>
		/// <param name="min">输入的最小值</param>
		/// <param name="max">输入的最大值</param>
		/// <param name="customMin">自定义输入的最小值</param>
		/// <param name="customMax">自定义输入的最大值</param>
		/// <param name="useActualMin">当自定义最小值为null时是否使用计算出的最小值</param>
		/// <param name="useActualMax">当自定义最大值为null时是否使用计算出的最大值</param>
		/// <returns>比例尺的最小值和最大值</returns>
		IDataDomain calculateCustomMinMax(double? min, double? max, double? customMin, double? customMax, bool useActualMin, bool useActualMax);

		/// <summary>
		/// 根据原点调整最小值和最大值
		/// </summary>
		/// <param name="min">输入的最小值</param>
		/// <param name="max">输入的最大值</param>
		/// <param name="origin">原点</param>
		/// <returns>比例尺的最小值和最大值</returns>
		IDataDomain adjustMinMaxByOrigin(double min, double max, double origin);

		/// <summary>
		/// 用于缩小的情况，输入的数据可能有范围更大的情况，但不在能在图表中反映，一般根据实际的范围和接近的间隔做出调整
		/// </summary>
		/// <param name="max">输入的最大值</param>
		/// <param name="majorUnit">间隔大小</param>
		/// <returns>用于缩小调整后最大值</returns>
		double calculateNiceMax(double max, double majorUnit);

		/// <summary>
		/// 用于缩小的情况，输入的数据可能有范围更大的情况，但不在能在图表中反映，一般根据实际的范围和接近的间隔做出调整
		/// </summary>
		/// <param name="min">输入的最小值</param>
		/// <param name="majorUnit">间隔大小</param>
		/// <returns>用于缩小调整后最小值</returns>
		double calculateNiceMin(double min, double majorUnit);

		/// <summary>
		/// 根据主刻度数量计算主刻度间隔大小，对感知误差的小数值进行1e-15的截断，将使用科学计数法记录的小数值还原常规记数法
		/// </summary>
		/// <param name="range">范围</param>
		/// <param name="tickNumber">主刻度数量</param>
		/// <returns>主刻度间隔大小</returns>
		double calculateMajorUnit(double range, double tickNumber);

		/// <summary>
		/// 根据输入的最小值和最大值生成刻度线
		/// </summary>
		/// <param name="min">最小值</param>
		/// <param name="max">最大值</param>
		/// <param name="unit">刻度线间隔</param>
		/// <param name="precision">精度</param>
		/// <returns>生成的刻度线</returns>
		List<double> calculateTicks(double? min, double? max, double unit, double precision);

		/// <summary>
		/// 根据最小值和最大值返回不同的刻度生成策略
		/// 通常分为单一均匀分布（最小值和最大值的符号一致）和双向均匀分布（最小值和最大值的符号不一致）
		/// </summary>
		/// <param name="min">最小值</param>
		/// <param name="max">最大值</param>
		/// <returns>刻度范围</returns>
		IDataDomain calculateValueRange(double min, double max);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// BoundingBox对应线性维度
	/// </summary>
	public interface ILinearDimension : IDimension
	{
		/// <summary>
		/// 获取对应维度最小值
		/// </summary>
		/// <returns></returns>
		double? _min();

		/// <summary>
		/// 获取对应维度最大值
		/// </summary>
		/// <returns></returns>
		double? _max();

		/// <summary>
		/// 设置对应维度最小值
		/// </summary>
		/// <param name="value">最小值</param>
		void _setMin(double? value);

		/// <summary>
		/// 设置对应维度最大值
		/// </summary>
		/// <param name="value">最大值</param>
		void _setMax(double? value);

		/// <summary>
		/// 获取对应维度刻度类型
		/// </summary>
		/// <returns></returns>
		ValueScaleType _scaleType();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// LinearGradientEffect
	/// </summary>
	public interface ILinearGradientColor : IColor, IEquatable<IColor>
	{
		/// <summary>
		/// gradient units
		/// </summary>
		GradientUnits gradientUnits { get; }

		/// <summary>
		/// x1
		/// </summary>
		double x1 { get; }

		/// <summary>
		/// y1
		/// </summary>
		double y1 { get; }

		/// <summary>
		/// x2
		/// </summary>
		double x2 { get; }

		/// <summary>
		/// y2
		/// </summary>
		double y2 { get; }

		/// <summary>
		/// 渐变颜色停止点
		/// </summary>
		List<IColorStop> colorStops { get; }

		/// <summary>
		/// 渐变角度
		/// </summary>
		double degree { get; }
	}
}
namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// LinearGradient比例尺
	/// </summary>
	public interface ILinearGradientColorScale
	{
		/// <summary>
		/// 渐变颜色比例尺是否反转
		/// 反转后定义域和值域都是对称的
		/// </summary>
		bool _reversed { get; set; }

		/// <summary>
		/// 获取定义域最小值
		/// </summary>
		/// <returns>定义域最小值</returns>
		double _getMinimum();

		/// <summary>
		/// 获取定义域最大值
		/// </summary>
		/// <returns>定义域最大值</returns>
		double _getMaximum();

		/// <summary>
		/// 获取比例尺值域范围
		/// 注：非反转状态下，返回的值域范围与内部存储的值域范围方向一致，若内部存储的值域范围是由紫色到红色，则返回的值域范围也是由紫色到红色，反之亦然；
		///	反转状态下，返回的值域范围与内部存储的值域范围方向相反，若内部存储的值域范围是由紫色到红色，则返回的值域范围就是由红色到紫色，反之亦然。
		/// </summary>
		/// <returns>比例尺的值域范围</returns>
		List<IColorStop> _getRange();

		/// <summary>
		/// 更新比例尺定义域
		/// </summary>
		/// <param name="minimum">定义域最小值</param>
		/// <param name="maximum">定义域最大值</param>
		void _updateDomain(double? minimum, double? maximum);

		/// <summary>
		/// 更新比例尺值域范围
		/// 注：非反转状态下，传入的值域范围与内部存储的值域范围方向一致，若传入的值域范围是由紫色到红色，则内部存储的值域范围也是由紫色到红色，反之亦然；
		///	反转状态下，传入的值域范围与内部存储的值域范围方向相反，若传入的值域范围是由紫色到红色，则内部存储的值域范围就是由红色到紫色，反之亦然。
		/// </summary>
		/// <param name="value">值域范围</param>
		void _updateRange(List<IColorStop> value);

		/// <summary>
		/// 根据输入值对应返回的渐变颜色停止点，颜色停止点由比例尺实际值域决定，而非比例尺的反转状态决定。
		/// </summary>
		/// <param name="value">定义域值</param>
		/// <returns>渐变颜色停止点</returns>
		IColorStop _scaleValue(double value);

		/// <summary>
		/// 根据比例尺值域和它的反转状态计算出传入的值域范围对应的渐变颜色
		/// </summary>
		/// <param name="start">值域范围起始值</param>
		/// <param name="end">值域范围终止值</param>
		/// <returns></returns>
		List<IColorStop> _calculateColorStopsOfRange(double start, double end);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 线性图例内容视图
	/// </summary>
	public interface ILinearLegendContentView : ILegendContentView, IScrollableView, IBorderedRectangleView, IRectangleView, IView, IQueryInterface, IRectangleViewMetrics
	{
		/// <summary>
		/// 获取刻度
		/// </summary>
		List<double> _getTicks();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 线性图例数据模型接口
	/// </summary>
	public interface ILinearLegendDataModel : ILegendDataModel, IQueryInterface
	{
		/// <summary>
		/// 线性颜色比例尺
		/// </summary>
		/// <returns></returns>
		ILinearGradientColorScale _linearScale();

		/// <summary>
		/// 获取颜色的对应图元的颜色
		/// </summary>
		/// <returns></returns>
		IValueColorProvider _getColorProvider();

		/// <summary>
		/// 获取当前图元对应颜色
		/// </summary>
		/// <param name="pointView"></param>
		/// <returns></returns>
		IColor _getColorByPoint(IPointView pointView);

		/// <summary>
		/// 图例刻度
		/// </summary>
		/// <returns></returns>
		List<double> _ticks();

		/// <summary>
		/// 获取线性颜色
		/// </summary>
		/// <param name="degree">渐变角度</param>
		/// <returns>线性颜色</returns>
		ILinearGradientColor _linearColor(double degree);

		/// <summary>
		/// 图例格式
		/// </summary>
		/// <returns></returns>
		string _format();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 线性图例视图
	/// </summary>
	public interface ILinearLegendView : ILegendView, IBorderedRectangleView, IRectangleView, IView, IQueryInterface, IRectangleViewMetrics, IScrollableContainerOwner, IDisposable, ILegendModel, IViewModel, IModel, IShapeModel
	{
		/// <summary>
		/// 图例数据模型
		/// </summary>
		/// <returns></returns>
		ILinearLegendDataModel _data();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 线性明度图例数据模型接口
	/// </summary>
	public interface ILinearLightnessLegendDataModel : ILegendDataModel, IQueryInterface
	{
		/// <summary>
		/// 返回图元对应的明度
		/// </summary>
		/// <param name="pointView">图元视图</param>
		/// <returns>明度值</returns>
		Nullable<double> _getLightnessByPoint(IPointView pointView);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 线性回归计算结果
	/// </summary>
	/// <typeparam name="T">方程</typeparam>
	public interface ILinearRegression<T>
		where T : IEquation
	{
		/// <summary>
		/// 方程
		/// </summary>
		T equation();

		/// <summary>
		/// 判定系数
		/// </summary>
		/// <returns></returns>
		_RSquare rSquare();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 线性尺寸图例数据模型接口
	/// </summary>
	public interface ILinearSizeLegendDataModel : ILegendDataModel, IQueryInterface
	{
		/// <summary>
		/// 返回图元对应的尺寸
		/// </summary>
		/// <param name="pointView">图元视图</param>
		/// <returns>尺寸值</returns>
		Nullable<double> _getSizeByPoint(IPointView pointView);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// DataVisualization的渲染引擎元素，多条线段（比如用于用于绘制网格线）
	/// </summary>
	public interface ILinesRenderEngineElement : IRenderEngineElement
	{
		/// <summary>
		/// 多线段的横坐标的集合
		/// </summary>
		List<double> xs { get; }

		/// <summary>
		/// 多线段的纵坐标的集合
		/// </summary>
		List<double> ys { get; }

		/// <summary>
		/// 线条
		/// </summary>
		double? strokeOpacity { get; set; }

		/// <summary>
		/// 线条
		/// </summary>
		IColor stroke { get; set; }

		/// <summary>
		/// 线条
		/// </summary>
		double? strokeWidth { get; set; }

		/// <summary>
		/// 线条
		/// </summary>
		string strokeDasharray { get; set; }

		/// <summary>
		/// 是否对线条应用缩放
		/// </summary>
		bool? scalingStroke { get; set; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 表达式文法树的字面表达式(Literal)
	/// </summary>
	public interface ILiteralExpressionSyntaxTree : IExpressionSyntaxTree
	{
		/// <summary>
		/// 字面表达式的实际值
		/// </summary>
		Object _value { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 能够加载数据的接口
	/// </summary>
	public interface ILoadDataSource : IQueryInterface
	{
		/// <summary>
		/// 根据数据块加载数据
		/// </summary>
		/// <param name="dataSources">数据块索引，根据该数据块索引可以获取当前能供给渲染的数据</param>
		void _loadDataSources(IDataSourceDictionary dataSources);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 位置信息
	/// </summary>
	public interface ILocation
	{
		/// <summary>
		/// 横坐标
		/// </summary>
		/// <returns></returns>
		Number x();

		/// <summary>
		/// 纵坐标
		/// </summary>
		/// <returns></returns>
		Number y();

		/// <summary>
		/// 克隆
		/// </summary>
		/// <returns></returns>
		ILocation clone();

		/// <summary>
		/// 判断是否是同一个位置
		/// </summary>
		/// <param name="location"></param>
		/// <returns></returns>
		bool equals(ILocation location);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 对数轴刻度策略
	/// </summary>
	public interface ILogAxisScalePolicy : IAxisScalePolicy, IQueryInterface
	{ //log axis scale

		/// <summary>
		/// 根据输入的最小值和最大值计算比例尺的最小值和最大值
		/// </summary>
		/// <param name="min">输入的最小值</param>
		/// <param name="max">输入的最大值</param>
		/// <returns>比例尺的最小值和最大值</returns>
		IDataDomain calculateMinMax(double? min, double? max);

		/// <summary>
		/// 根据自定义输入的最小值和最大值计算比例尺的最小值和最大值
		/// </summary>
		/// <param name="min">输入的最小值</param>
		/// <param name="max">输入的最大值</param>
		/// <param name="customMin">自定义输入的最小值</param>
		/// <param name="customMax">自定义输入的最大值</param>
		/// <returns>比例尺的最小值和最大值</returns>
		IDataDomain calculateCustomMinMax(double? min, double? max, double? customMin, double? customMax);

		/// <summary>
		/// 根据原点调整最小值和最大值
		/// </summary>
		/// <param name="min">输入的最小值</param>
		/// <param name="max">输入的最大值</param>
		/// <param name="origin">原点</param>
		/// <returns>比例尺的最小值和最大值</returns>
		IDataDomain adjustMinMaxByOrigin(double min, double max, double origin);

		/// <summary>
		/// 用于缩小的情况，输入的数据可能有范围更大的情况，但不在能在图表中反映，一般根据实际的范围和接近的间隔做出调整
		/// </summary>
		/// <param name="max">输入的最大值</param>
		/// <param name="logBase">底数</param>
		/// <returns>用于缩小调整后最大值</returns>
		Nullable<double> calculateNiceMax(double max, double logBase);

		/// <summary>
		/// 用于缩小的情况，输入的数据可能有范围更大的情况，但不在能在图表中反映，一般根据实际的范围和接近的间隔做出调整
		/// </summary>
		/// <param name="min">输入的最小值</param>
		/// <param name="logBase">底数</param>
		/// <returns>用于缩小调整后最小值</returns>
		Nullable<double> calculateNiceMin(double min, double logBase);

		/// <summary>
		/// 生成主刻度线
		/// </summary>
		/// <param name="min">最小值</param>
		/// <param name="max">最大值</param>
		/// <param name="logBase">底数</param>
		/// <param name="majorUnit">主刻度间隔</param>		
		/// <returns>生成的主刻度线集合</returns>
		List<double> generateMajorTicks(double min, double max, double logBase, double majorUnit);

		/// <summary>
		/// 生成子刻度线
		/// </summary>
		/// <param name="min">最小值</param>
		/// <param name="max">最大值</param>
		/// <param name="logBase">底数</param>
		/// <param name="minorUnit">子刻度间隔</param>	
		/// <returns>生成的子刻度线集合</returns>
		List<double> generateMinorTicks(double min, double max, double logBase, double minorUnit);

		/// <summary>
		/// 根据最小值和最大值返回不同的刻度生成策略
		/// 通常分为单一均匀分布（最小值和最大值的符号一致）和双向均匀分布（最小值和最大值的符号不一致）
		/// </summary>
		/// <param name="min">最小值</param>
		/// <param name="max">最大值</param>
		/// <returns>刻度范围</returns>
		IDataDomain calculateValueRange(double min, double max);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 可定制上下左右边距的接口
	/// </summary>
	public interface IMargin
	{
		/// <summary>
		/// 左边距
		/// </summary>
		double left { get; set; }

		/// <summary>
		/// 上边距
		/// </summary>
		double top { get; set; }

		/// <summary>
		/// 右边距
		/// </summary>
		double right { get; set; }

		/// <summary>
		/// 下边距
		/// </summary>
		double bottom { get; set; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 变换矩阵
	/// </summary>
	public interface IMatrix : ICloneable<IMatrix>
	{
		/// <summary>
		/// 矩阵中的元素
		/// </summary>
		List<double> values { get; }

		/// <summary>
		/// 矩阵置为单位矩阵
		/// </summary>
		void reset();

		/// <summary>
		/// 求矩阵的逆矩阵
		/// 矩阵为可逆矩阵时，原矩阵乘以逆矩阵等于单位矩阵
		/// </summary>
		/// <returns></returns>
		IMatrix invert();

		/// <summary>
		/// 在现有矩阵上右乘一个矩阵
		/// </summary>
		/// <param name="matrix"></param>
		void transform(IMatrix matrix);

		/// <summary>
		/// 在现有矩阵上右乘一个平移矩阵，平移矩阵：[1,0,offsetX,0,1,offsetY]
		/// </summary>
		/// <param name="offsetX">横向平移距离</param>
		/// <param name="offsetY">纵向平移距离</param>
		void translate(double offsetX, double? offsetY = null);

		/// <summary>
		/// 在现有矩阵上右乘一个旋转矩阵，旋转矩阵：[cos(angle),-sin(angle),0,sin(angle),cos(angle),0]
		/// </summary>
		/// <param name="angle">角度</param>
		/// <param name="center">参考中心点，默认以坐标原点为中心</param>
		void rotate(double angle, IPoint center = null);

		/// <summary>
		/// 在现有矩阵上右乘一个缩放矩阵，缩放矩阵：[scaleX,0,0,0,scaleY,0]
		/// </summary>
		/// <param name="scaleX">横向缩放比例</param>
		/// <param name="scaleY">纵向缩放比例</param>
		void scale(double scaleX, double? scaleY = null);

		/// <summary>
		/// 在现有矩阵上右乘一个斜切矩阵，可参考skewX、skewY
		/// </summary>
		/// <param name="skewX">横向斜切角度</param>
		/// <param name="skewY">纵向斜切角度</param>
		void Skew(double skewX, double skewY);

		/// <summary>
		/// 在现有矩阵上右乘一个横切向的斜切矩阵，在x方向移动的距离由y坐标和角度x的正切值决定，横切矩阵：[1,tanx,0,0,1,0]
		/// </summary>
		/// <param name="angle">角度x</param>
		void skewX(double angle);

		/// <summary>
		/// 在现有矩阵上右乘一个纵切向的斜切矩阵，在y方向移动的距离由x坐标和角度y的正切值决定，纵切矩阵：[1,0,0,tany,1,0]
		/// </summary>
		/// <param name="angle">角度y</param>
		void skewY(double angle);

		/// <summary>
		/// 在现有矩阵上右乘一个切变矩阵，横纵切变矩阵：[1,shearX,0,shearY,1,0]
		/// </summary>
		/// <param name="shearX">横向切变系数</param>
		/// <param name="shearY">纵向切变系数</param>
		void shear(double shearX, double shearY);

		/// <summary>
		/// 返回坐标经过当前矩阵变换后的新坐标
		/// </summary>
		/// <param name="x">坐标横坐标</param>
		/// <param name="y">坐标纵坐标</param>
		/// <param name="output">返回结果复用</param>
		/// <returns></returns>
		IPoint transformPoint(double x, double y, IPoint output = null);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// MatrixTransform相关参数
	/// </summary>
	public interface IMatrixTransformInfo : ITransformInfo, IEquatable<ITransformInfo>, ICloneable<ITransformInfo>
	{
		/// <summary>
		/// 旋转角度
		/// </summary>
		double rotation { get; set; }

		/// <summary>
		/// 缩放比例[x,y]
		/// </summary>
		List<double> scale { get; set; }

		/// <summary>
		/// 斜切角度 [x,y]
		/// </summary>
		List<double> __skew { get; }

		/// <summary>
		/// 初始化：平移距离为[0,0]，旋转角度为0，缩放比例为[1,1]，斜切角度为[0,0]
		/// </summary>
		void init();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 多行测量条件拆分API
	/// </summary>
	public interface IMeasureMultiLineStringRenderApi : IRenderApi
	{
		/// <summary>
		/// 换行策略
		/// </summary>
		IStringWrapPolicy wordWrapPolicy { get; }

		/// <summary>
		/// 进行多行测量
		/// </summary>
		/// <param name="renderEngine">渲染引擎</param>
		/// <param name="s">文本内容</param>
		/// <param name="limit">限制的尺寸：字符限制数</param>
		/// <param name="overflow">造成溢出的方式</param>
		/// <param name="separators">分隔符集合</param>
		/// <returns>测量结果</returns>
		IMultiLineStringMetricsResult measureMultiLineString(IRenderEngine renderEngine, string s, double limit, TextOverflow overflow, List<string> separators);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 单行测量条件拆分API
	/// </summary>
	public interface IMeasureSingleLineStringRenderApi : IRenderApi
	{
		/// <summary>
		/// 进行单行测量
		/// </summary>
		/// <param name="renderEngine">渲染引擎</param>
		/// <param name="s">文本内容</param>
		/// <returns>测量结果</returns>
		ISize measureSingleLineString(IRenderEngine renderEngine, string s);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// merge维度
	/// </summary>
	public interface IMergedDimension : ILinearDimension, IDimension, IOrdinalDimension
	{
		/// <summary>
		/// 将维度应用到视图
		/// </summary>
		/// <param name="view">需要应用视图</param>
		/// <param name="dimension">需要应用的维度</param>
		void _applyDimension(IView view, IDimension dimension);

		/// <summary>
		/// 获取刻度类型
		/// </summary>
		/// <returns></returns>
		ValueScaleType _getValueScaleType();

		/// <summary>
		/// 获取视图维度集合
		/// </summary>
		/// <returns></returns>
		IViewDimension[] _getViewDimensions();

		/// <summary>
		/// 获取merge维度
		/// </summary>
		/// <returns></returns>
		IDimension[] _getMergedDimensions();

		/// <summary>
		/// 获取实际最小值
		/// </summary>
		/// <returns></returns>
		double? _getActualMin();

		/// <summary>
		/// 获取实际最大值
		/// </summary>
		/// <returns></returns>
		double? _getActualMax();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Merge的图例数据模型
	/// </summary>
	public interface IMergedLegendDataModel : ILegendDataModel, IQueryInterface
	{
		/// <summary>
		/// Legend definitions merged into this legend model. The list is read-only, but its entries
		/// can still be changed in place.
		/// </summary>
		List<ILegendDefinition> _definitions { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Model代理接口
	/// </summary>
	public interface IModelProxy : IQueryInterface
	{
		/// <summary>
		/// 根据路径获取值
		/// </summary>
		/// <param name="path">路径</param>
		/// <param name="onlyCheckProxy">若有proxy且为真，则只检查proxy，若无proxy则检查原始视图值，默认为假</param>
		/// <returns>查询代理是否命中，若命中，则返回值</returns>
		PropertyValueResult GetValue(string path, bool onlyCheckProxy = false);

		/// <summary>
		/// 根据路径设置值
		/// </summary>
		/// <param name="path">路径</param>
		/// <param name="value">值</param>
		void SetValue(string path, object value);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 事件回调接口
	/// </summary>
	/// <param name="evt">DvMotionEvent</param>
	public delegate void IMotionEventCallback(MotionEvent evt);
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// MoveTo命令
	/// </summary>
	public interface IMoveToPathCommand : IPathCommand, ICloneable<IPathCommand>, IEquatable<IPathCommand>
	{
		/// <summary>
		/// 横坐标
		/// </summary>
		double TargetX { get; }

		/// <summary>
		/// 纵坐标
		/// </summary>
		double TargetY { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 描述在一个维度中按照数据字段进行分组的维度，能够对应多个数据字段，是由多个数据字段组合起来的一个维度
	/// </summary>
	public interface IMultiDataFieldsDimension : IDimension
	{
		/// <summary>
		/// 获取数据字段
		/// </summary>
		/// <returns></returns>
		IDataFieldDefinition[] _getDataFieldDefinitions();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 多行测量结构API
	/// </summary>
	public interface IMultiLineStringMetricsResult
	{
		/// <summary>
		/// 文本内容
		/// </summary>
		ISize size { get; }

		/// <summary>
		/// 行测量结果
		/// </summary>
		List<ILineStringMetricsResult> lineMetricsResults { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 不同平台颜色，用于不同平台适配
	/// </summary>
	public interface INativeColor
	{
		/// <summary>
		/// Alpha component of the platform colour. It is settable, so an opacity change keeps the
		/// same INativeColor instance, and _toCss must read the alpha when it writes the colour.
		/// </summary>
		double _alpha { get; set; }

		/// <summary>
		/// 转换为Css颜色格式
		/// </summary>
		/// <returns></returns>
		string _toCss();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 不同平台颜色构造器，用于不同平台适配
	/// </summary>
	public interface INativeColorBuilder
	{
		/// <summary>
		/// 将Css颜色格式转换为不同平台颜色
		/// </summary>
		/// <param name="cssColor"></param>
		/// <returns></returns>
		INativeColor _build(string cssColor);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 数据标签定义的默认实现接口
	/// </summary>
	public interface INativeDataLabelDefinition : IDataLabelDefinition, IOverlayDefinition, IQueryInterface
	{
		/// <summary>
		/// Text option this data label definition was built from.
		/// </summary>
		IPlotConfigTextOption _option { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Builds the layout policy that places a plot's data labels.
	/// </summary>
	public interface INativeDataLabelLayoutBuilder : IQueryInterface
	{
		/// <summary>
		/// Returns the policy for the given plot view. Its _layoutDataLabelViewList then places the
		/// IDataLabelView list of that plot.
		/// </summary>
		IPlotDataLabelViewListLayoutPolicy _buildDataLabelLayout(IPlotView plotView);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 用于属性值发生改变时会调用的方法
	/// </summary>
	public interface INotifyPropertyChanged
	{
		/// <summary>
		/// Called with the name of a property after its value changes.
		/// </summary>
		void _onPropertyChanged(string propertyName);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 数字类型数据字段定义
	/// </summary>
	public interface INumberDataFieldDefinition : IDataFieldDefinition, IEquatable<IDataFieldDefinition>
	{
		/// <summary>
		/// 数字类型数据字段
		/// </summary>
		/// <returns></returns>
		INumberDataField numberDataField();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 数值范围类型数据模型
	/// </summary>
	public interface INumberRangeValue : IValue, IQueryInterface
	{
		/// <summary>
		/// 数值范围类型数据模型
		/// </summary>
		INumberRangeValue value { get; }

		/// <summary>
		/// 数值范围的范围，即上限-下限
		/// </summary>
		double distance { get; }

		/// <summary>
		/// 数值范围的下限
		/// </summary>
		double? lower { get; }

		/// <summary>
		/// 数值范围的上限
		/// </summary>
		double? upper { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 数字类型堆叠数据模型
	/// </summary>
	public interface INumberStackValue : INumberValue, IValue, IQueryInterface
	{
		/// <summary>
		/// 前一个堆叠的数据模型的值
		/// </summary>
		double? previous { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 数值类型数据模型
	/// </summary>
	public interface INumberValue : IValue, IQueryInterface
	{
		/// <summary>
		/// 坐标轴的值
		/// </summary>
		double? value { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 属性json反序列化时温柔和激进模式的标识符
	/// </summary>
	public interface IOptionStrictMode : IOption
	{
		/// <summary>
		/// 属性json反序列化时温柔和激进模式的标识符
		/// </summary>
		bool _strictMode { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 序数轴比例尺
	/// </summary>
	public interface IOrdinalAxisScale : IAxisScale
	{
		/// <summary>
		/// 序数轴的刻度值集合
		/// </summary>
		/// <returns>序数轴的刻度值集合</returns>
		List<double> _dataTicks();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 序数轴刻度策略
	/// </summary>
	public interface IOrdinalAxisScalePolicy : IAxisScalePolicy, IQueryInterface
	{
		/// <summary>
		/// 根据输入的最小值和最大值计算比例尺的最小值和最大值
		/// </summary>
		/// <param name="min">输入的最小值</param>
		/// <param name="max">输入的最大值</param>
		/// <returns>比例尺的最小值和最大值</returns>
		IDataDomain calculateMinMax(double? min, double? max);

		/// <summary>
		/// 根据输入的最小值和最大值计算比例尺的最小值和最大值
		/// </summary>
		/// <param name="min">输入的最小值</param>
		/// <param name="max">输入的最大值</param>
		/// <param name="customMin">自定义输入的最小值</param>
		/// <param name="customMax">自定义输入的最大值</param>
		/// <returns>比例尺的最小值和最大值</returns>
		IDataDomain calculateCustomMinMax(double? min, double? max, double? customMin, double? customMax);

		/// <summary>
		/// 根据原点调整最小值和最大值
		/// </summary>
		/// <param name="min">输入的最小值</param>
		/// <param name="max">输入的最大值</param>
		/// <param name="origin">原点</param>
		/// <returns>比例尺的最小值和最大值</returns>
		IDataDomain adjustMinMaxByOrigin(double min, double max, double origin);

		/// <summary>
		/// 根据输入的最小值和最大值计算主刻度间隔大小
		/// </summary>
		/// <param name="min">输入的最小值</param>
		/// <param name="max">输入的最大值</param>
		/// <returns>主刻度间隔大小</returns>
		double calculateMajorUnit(double min, double max);

		/// <summary>
		/// 根据输入的最小值和最大值生成主刻度线
		/// </summary>
		/// <param name="min">最小值</param>
		/// <param name="max">最大值</param>
		/// <param name="majorUnit">主刻度间隔</param>
		/// <returns>生成的主刻度线集合</returns>
		List<double> generateMajorTicks(double min, double max, double majorUnit);

		/// <summary>
		/// 根据输入的最小值和最大值生成子刻度线
		/// </summary>
		/// <param name="min">最小值</param>
		/// <param name="max">最大值</param>
		/// <param name="majorUnit">主刻度间隔</param>
		/// <param name="minorUnit">子刻度间隔</param>
		/// <returns>生成的子刻度线集合</returns>
		List<double> generateMinorTicks(double min, double max, double majorUnit, double minorUnit);

		/// <summary>
		/// 根据输入的最小值和最大值生成标签刻度线
		/// </summary>
		/// <param name="min">最小值</param>
		/// <param name="max">最大值</param>
		/// <param name="labelUnit">标签刻度间隔</param>
		/// <returns>生成的标签刻度线集合</returns>
		List<double> generateLabels(double min, double max, double labelUnit);

		/// <summary>
		/// 根据最小值和最大值返回不同的刻度生成策略
		/// 通常分为单一均匀分布（最小值和最大值的符号一致）和双向均匀分布（最小值和最大值的符号不一致）
		/// </summary>
		/// <param name="min">最小值</param>
		/// <param name="max">最大值</param>
		/// <returns>刻度范围</returns>
		IDataDomain calculateValueRange(double min, double max);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// BoundingBox的序列维度
	/// </summary>
	public interface IOrdinalDimension : IDimension
	{
		/// <summary>
		/// 根据索引返回对应的数据统计组
		/// </summary>
		/// <returns></returns>
		List<IDimensionValueGroup> _dimensionValueGroups1();

		/// <summary>
		/// 类别最小值
		/// </summary>
		/// <returns></returns>
		double _indexBase();

		/// <summary>
		/// 类别总数
		/// </summary>
		/// <returns></returns>
		double _count();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 序数轴坐标轴值
	/// </summary>
	public interface IOrdinalDimensionValue : IDimensionValue, IQueryInterface
	{
		/// <summary>
		/// 分析类别
		/// </summary>
		List<DataValueType> _hierarchicalKeys { get; }

		/// <summary>
		/// 维度值数据统计的key
		/// </summary>
		List<IDimensionValueGroupKey> _dimensionValueGroupKeys { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 能够展示标签是否堆叠的标签视图接口，用于标签避让规则
	/// </summary>
	public interface IOverlapLabelView : ILabelView, IView, IQueryInterface
	{
		/// <summary>
		/// 返回标签是否重叠
		/// </summary>
		/// <returns></returns>
		bool _getOverlap();

		/// <summary>
		/// 设置标签是否重叠
		/// </summary>
		/// <param name="value">标签是否重叠</param>
		void _setOverlap(bool value);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// OverlayDefinition
	/// </summary>
	public interface IOverlayDefinition : IQueryInterface
	{
		/// <summary>
		/// Chart-wide configuration seen by this overlay.
		/// </summary>
		IConfigOption _dvConfigOption { get; }
		/// <summary>
		/// Configuration of the plot that owns this overlay.
		/// </summary>
		IPlotConfigOption _plotConfigOption { get; }
		/// <summary>
		/// Plugins available while this overlay is built.
		/// </summary>
		PluginCollection _pluginCollection { get; }
		/// <summary>
		/// Image source for overlays that draw images.
		/// </summary>
		IImageProvider _imageProvider { get; }
		/// <summary>
		/// Display setting of the overlay.
		/// </summary>
		OverlayDisplay _display { get; }
		/// <summary>
		/// The overlay's own option object. Implementations return their typed option through this
		/// untyped IOption.
		/// </summary>
		IOption _getOption();
		/// <summary>
		/// Builds the view of this overlay for the given plot view. The IOverlayDefinitionBuilder
		/// that created this definition took the plot's definition, so the plot view passed here
		/// should belong to that same plot.
		/// </summary>
		IOverlayView _buildOverlayView(IPlotView plotView);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// OverlayDefinition创建器
	/// </summary>
	public interface IOverlayDefinitionBuilder : IQueryInterface
	{
		/// <summary>
		/// 根据Plot创建Overlay
		/// </summary>
		/// <param name="plotDefinition">Plot</param>
		/// <param name="option">图层配置</param>
		/// <param name="pluginOption">Plugin插件配置</param>
		/// <returns></returns>
		IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// IOverlayDetailKeyPolicy
	/// </summary>
	public interface IOverlayDetailKeyPolicy : IQueryInterface
	{
		/// <summary>
		/// 判断是否包含对应的DetailValue
		/// </summary>
		/// <param name="detailKeyCollection"></param>
		/// <param name="detailValue"></param>
		/// <returns></returns>
		bool _containsDetailKey(List<DataValueType> detailKeyCollection, IDetailValue detailValue);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// IOverlayDetailKeyPolicy创建器
	/// </summary>
	public interface IOverlayDetailKeyPolicyBuilder : IQueryInterface
	{
		/// <summary>
		/// Returns the policy that decides whether a detail value belongs to a given set of detail
		/// keys.
		/// </summary>
		IOverlayDetailKeyPolicy _buildOverlayDetailKeyPolicy();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 对应Overlay的BoundingBox
	/// </summary>
	public interface IOverlayDimension : IDimension
	{
		/// <summary>
		/// 返回对应维度中自定义最小值
		/// </summary>
		/// <returns></returns>
		double? _overlayMin();

		/// <summary>
		/// 返回对应维度中自定义最大值
		/// </summary>
		/// <returns></returns>
		double? _overlayMax();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 图形模型
	/// </summary>
	public interface IOverlayItemModel : IViewModel, IModel, IQueryInterface
	{
		/// <summary>
		/// 绘图参数
		/// </summary>
		IStyle style { get; }

		/// <summary>
		/// 图层模型
		/// </summary>
		IOverlayModel overlay { get; }

		/// <summary>
		/// Whether the item is currently hovered. It is settable, unlike style and overlay, so the
		/// hover state can be changed from outside the model.
		/// </summary>
		bool hover { get; set; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 浮层视图中的单个图形视图接口
	/// </summary>
	public interface IOverlayItemView : IView, IQueryInterface, IHoverView, IIdentityView, ISupportConditionalFormattingRuleView, IViewModel, IModel
	{
		/// <summary>
		/// 获取OverlayView
		/// </summary>
		/// <returns></returns>
		IOverlayView _getOverlayView();

		/// <summary>
		/// 浮层布局接口
		/// </summary>
		void _layout(IRender render, IRenderContext context);

		/// <summary>
		/// 浮层初始化样式
		/// </summary>
		void _initializeStyle();

		/// <summary>
		/// 初始化浮层
		/// </summary>
		void initialize();

		/// <summary>
		/// 执行条件格式化
		/// </summary>
		void _runConditionalFormatRules();

		/// <summary>
		/// 是否有图例
		/// </summary>
		/// <returns></returns>
		bool _hasLegend();

		/// <summary>
		/// 转换成OverlayItemModel
		/// </summary>
		/// <returns></returns>
		IOverlayItemModel _toOverlayItemModel();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// OverlayLegendDataModel创建器
	/// </summary>
	public interface IOverlayLegendDataModelBuilder : IQueryInterface
	{
		/// <summary>
		/// 从OverlayDefinition来创建OverlayLegendDataModel
		/// </summary>
		/// <param name="plotDefinition">OverlayDefinition</param>
		/// <param name="legendOptionPickPolicy">LegendOptionPickPolicy</param>
		/// <returns>若选择的配置不是OverlayItemizedLegend、OverlayLinearLegend，则返回的是undefined</returns>
		ILegendDataModel _buildOverlayLegendDataModel(IPlotDefinition plotDefinition, ILegendOptionPickPolicy legendOptionPickPolicy);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// OverlayItemizedLegendDataModel创建器
	/// </summary>
	public interface IOverlayLegendItemsBuilder : IQueryInterface
	{
		/// <summary>
		/// 从OverlayItemizedLegendDataModel来创建单个Legend的DataModel集合
		/// </summary>
		/// <param name="legend">OverlayItemizedLegendDataModel</param>
		/// <param name="overlayView"></param>
		/// <returns></returns>
		List<_ItemizedLegendItemDataModel> buildLegendItemDataModels(_OverlayItemizedLegendDataModel legend, IOverlayView overlayView);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// OverlayLegendSymbolView
	/// </summary>
	public interface IOverlayLegendSymbolView : ILegendSymbolView
	{
		/// <summary>
		/// 批注样式
		/// </summary>
		IStyle _annotationStyle { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// OverlayView模型层接口
	/// </summary>
	public interface IOverlayModel : IViewModel, IModel, IQueryInterface
	{
		/// <summary>
		/// 浮层配置
		/// </summary>
		IOption option { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 浮层范围，覆盖最大最小的XY坐标
	/// </summary>
	public interface IOverlayRange
	{
		/// <summary>
		/// x坐标最小值
		/// </summary>
		double? minX { get; }

		/// <summary>
		/// x坐标最大值
		/// </summary>
		double? maxX { get; }

		/// <summary>
		/// y坐标最小值
		/// </summary>
		double? minY { get; }

		/// <summary>
		/// y坐标最大值
		/// </summary>
		double? maxY { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// IOverlayRangePolicy创建器
	/// </summary>
	public interface IOverlayRangeBuilder : IQueryInterface
	{
		/// <summary>
		/// 创建策略
		/// </summary>
		/// <returns></returns>
		IOverlayRangePolicy buildRangePolicy();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// IOverlayRangePolicy接口
	/// </summary>
	public interface IOverlayRangePolicy
	{
		/// <summary>
		/// 获取各种计算的最大范围
		/// </summary>
		/// <param name="startX">X坐标最小值</param>
		/// <param name="endX">X坐标最大值</param>
		/// <param name="startY">Y坐标最小值</param>
		/// <param name="endY">Y坐标最大值</param>
		/// <returns></returns>
		IOverlayRange getOverlayRange(double? startX = null, double? endX = null, double? startY = null, double? endY = null);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 创建拟合表达式Plugin
	/// </summary>
	public interface IOverlayTrendlineExpressionPlugin : IQueryInterface
	{
		/// <summary>
		/// Builds the label view that shows a trendline's expressions. The trendline overlay item
		/// view passed in owns the label. The expressions list may hold several entries, and the
		/// text option controls how they are shown.
		/// </summary>
		IExpressionsLabelView buildTrendlineExpression(ITrendlineCartesianOverlayItemView ownerView, List<Expression> expressions, ITrendlineTextOption option);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 浮层视图接口
	/// </summary>
	public interface IOverlayView : IView, IQueryInterface, IIdentityView, IViewModel, IModel
	{
		/// <summary>
		/// 获取OverlayDefinition
		/// </summary>
		/// <returns></returns>
		IOverlayDefinition _getDefinition();

		/// <summary>
		/// 获取PlotView
		/// </summary>
		/// <returns></returns>
		IPlotView _getPlotView();

		/// <summary>
		/// 浮层布局接口
		/// </summary>
		void _layout(IRender render, IRenderContext context);

		/// <summary>
		/// 浮层构建图形接口
		/// </summary>
		void _buildOverlayItemViews();

		/// <summary>
		/// 使用数据
		/// </summary>
		void useData();

		/// <summary>
		/// 返回浮层颜色
		/// </summary>
		/// <returns></returns>
		IColor _getColor();

		/// <summary>
		/// 浮层初始化样式
		/// </summary>
		void _initializeStyle();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 用于自定义上下左右内边距
	/// </summary>
	public interface IPadding
	{
		/// <summary>
		/// 返回左内边距
		/// </summary>
		/// <returns></returns>
		double _getLeft();

		/// <summary>
		/// 返回上内边距
		/// </summary>
		/// <returns></returns>
		double _getTop();

		/// <summary>
		/// 返回右内边距
		/// </summary>
		/// <returns></returns>
		double _getRight();

		/// <summary>
		/// 返回下内边距
		/// </summary>
		/// <returns></returns>
		double _getBottom();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 可以进行刻度内边距设置的坐标轴比例尺
	/// </summary>
	public interface IPaddingAxisScale : IAxisScale
	{
		/// <summary>
		/// 获取定义域的内边距
		/// </summary>
		/// <returns>定义域内边距</returns>
		List<double> _getDomainPadding();

		/// <summary>
		/// 设置定义域的内边距
		/// </summary>
		/// <param name="value">定义域内边距</param>
		void _setDomainPadding(List<double> value);

		/// <summary>
		/// 获取值域的内边距
		/// </summary>
		/// <returns>值域内边距</returns>
		List<double> _getRangePadding();

		/// <summary>
		/// 设置值域的内边距
		/// </summary>
		/// <param name="value">值域内边距</param>
		void _setRangePadding(List<double> value);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 调色板
	/// </summary>
	public interface IPaletteColorProvider
	{
		/// <summary>
		/// 颜色配置
		/// </summary>
		List<IColorOption> _colorOptions { get; }

		/// <summary>
		/// 返回默认颜色
		/// </summary>
		/// <returns></returns>
		IColor _defaultColor();

		/// <summary>
		/// Colour for the given palette index. The index is a double, so callers pass series or
		/// point positions without casting.
		/// </summary>
		IColor _colorWithIndex(double index);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 文本标签视图接口：注意不能继续实现ILayoutBoundRectangle接口，防止双重布局
	/// </summary>
	public interface IParallelAxisLabelView : IView, IQueryInterface
	{
		/// <summary>
		/// 标签文本
		/// </summary>
		string _title();

		/// <summary>
		/// 标签刻度
		/// </summary>
		double _tick();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Axis view of a parallel coordinate system, built per category value by
	/// IParallelCoordinateSystemView._attachAxisView and visited through _traverseAxisView. It also
	/// builds tick value models through ITickValueModelBuilder.
	/// </summary>
	public interface IParallelAxisView : IAxisView, IView, IQueryInterface, IIdentityView, IAxisModel, IViewModel, IModel, ITickValueModelBuilder
	{
		/// <summary>
		/// The category value this axis is bound to. It is the same IParallelCategoryValueModel
		/// that IParallelCoordinateSystemView._attachAxisView takes when it builds the axis.
		/// </summary>
		IParallelCategoryValueModel _getCategoryValue();
		/// <summary>
		/// Rebinds the axis to another category value. Code that matches axes to points by category
		/// value needs this to stay the same object the points report.
		/// </summary>
		void _setCategoryValue(IParallelCategoryValueModel dimensionValue);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// ParallelAxisView视图接口
	/// </summary>
	public interface IParallelAxisView1 : IView, IQueryInterface
	{
		/// <summary>
		/// The category value this axis stands for. It is the same model type the parallel
		/// dimension, point data and point views return, which lets an axis be matched to its
		/// points.
		/// </summary>
		IParallelCategoryValueModel _getCategoryValue();
		/// <summary>
		/// The dimension this axis reads its range from.
		/// </summary>
		IDimension _getDimension();
		/// <summary>
		/// Maps a raw dimension value to a point on this axis, using the scale that _initScale
		/// prepares. Calling it before _initScale leaves the mapping with no scale to read.
		/// </summary>
		IPoint _toLocation(DataValueType value);

		/// <summary>
		/// 初始化比例尺
		/// </summary>
		void _initScale();

		/// <summary>
		/// Lays out one parallel axis inside the rectangle it is given. Unlike IParallelAxisView,
		/// this axis view takes its bounds from the caller, so it should run only after _initScale
		/// has built the scale it maps values through.
		/// </summary>
		void _layout(IRender render, IRectangle rectangle, IRenderContext context);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// ParallelPlot的类别编码定义
	/// </summary>
	public interface IParallelCategoryEncodingDefinition : ICategoryEncodingDefinition, IEncodingDefinition, IEquatable<IEncodingDefinition>
	{
		IDataFieldDefinition _getDataFieldDefinition();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Parallel坐标系类别值模型
	/// </summary>
	public interface IParallelCategoryValueModel
	{
		/// <summary>
		/// 返回维度值
		/// </summary>
		/// <returns>维度值</returns>
		DataValueType _getValue();

		/// <summary>
		/// 返回标签
		/// </summary>
		/// <returns>标签文本</returns>
		string _getLabel();

		/// <summary>
		/// 返回数据字段定义
		/// </summary>
		/// <returns>数据字段定义</returns>
		IDataFieldDefinition _getDataFieldDefinition();

		/// <summary>
		/// 返回类别值的数据切片
		/// </summary>
		/// <returns></returns>
		IDataSlices _getDataSlices();

		/// <summary>
		/// 返回类别值，即类别维度值在类别维度中的索引
		/// </summary>
		/// <returns>类别维度值在类别维度中的索引</returns>
		int _getIndex();

		/// <summary>
		/// 更新类别值
		/// </summary>
		/// <param name="index">类别维度值在类别维度中的索引</param>
		void _updateIndex(int index);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// ParallelCoordinateSystemView的定义
	/// </summary>
	public interface IParallelCoordinateSystemDefinition : ICoordinateSystemDefinition
	{
		/// <summary>
		/// 返回坐标轴配置
		/// </summary>
		/// <returns></returns>
		IParallelAxisOption _getParallelAxisOption();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Parallel坐标系类型
	/// </summary>
	public interface IParallelCoordinateSystemView : ICoordinateSystemView, IView, IQueryInterface, IIdentityView, IDisposable, IModel
	{
		/// <summary>
		/// 遍历坐标轴对象
		/// </summary>
		/// <typeparam name="TContext">遍历上下文类型</typeparam>
		/// <param name="callback">遍历回调</param>
		/// <param name="context">遍历上下文</param>
		void _traverseAxisView<TContext>(ITraverseViewCallBack<IParallelAxisView, TContext> callback, TContext context);

		/// <summary>
		/// 构造对应类别值的Parallel坐标轴视图
		/// </summary>
		/// <param name="axisOption">坐标轴配置项</param>
		/// <param name="plotDefinition">PlotDefinition</param>
		/// <param name="categoryValue">Parallel坐标系类别值</param>
		/// <returns>Parallel坐标轴视图</returns>
		IParallelAxisView _attachAxisView(IAxisOption axisOption, IPlotDefinition plotDefinition, IParallelCategoryValueModel categoryValue);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// BoundingBox的Parallel坐标系的类别维度
	/// </summary>
	public interface IParallelDimension : IDimension
	{
		/// <summary>
		/// 获取Parallel坐标系的类别值
		/// </summary>
		/// <returns></returns>
		IParallelCategoryValueModel _getCategoryValue();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// ParallelPlot编码定义
	/// </summary>
	public interface IParallelEncodingsDefinition : IEncodingsDefinition
	{
		/// <summary>
		/// 图元维度编码定义集
		/// </summary>
		IDetailEncodingDefinition[] _detailEncodingDefinitions { get; }

		/// <summary>
		/// 数据值编码定义集
		/// </summary>
		IValueEncodingDefinition[] _valueEncodingDefinitions { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// ParallelPlot的数据字段编码上下文
	/// </summary>
	public interface IParallelEncodingsDefinitionContext : IEncodingsDefinitionContext
	{
		/// <summary>
		/// 详细信息编码定义队列
		/// </summary>
		List<IDetailEncodingDefinition> _detailEncodingDefinitions { get; set; }

		/// <summary>
		/// 数据值编码定义队列
		/// </summary>
		List<IValueEncodingDefinition> _valueEncodingDefinitions { get; set; }

		/// <summary>
		/// 类别编码定义
		/// </summary>
		IParallelCategoryEncodingDefinition _categoryEncodingDefinition { get; set; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Parallel图的数据模型
	/// </summary>
	public interface IParallelPlotDataModel : IPlotDataModel, IDataModel, IQueryInterface
	{
		/// <summary>
		/// 返回序列模型集合
		/// </summary>
		/// <returns>序列模型集合</returns>
		IParallelSeriesDataModel[] _getSeriesList();

		/// <summary>
		/// 返回Parallel坐标系的类别值集合
		/// </summary>
		/// <returns></returns>
		IParallelCategoryValueModel[] _getCategoryValues();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 并列坐标系绘图的参数配置类
	/// </summary>
	public interface IParallelPlotDefinition : IPlotDefinition, IQueryInterface
	{
		/// <summary>
		/// 视图坐标队列的排序比较器，使平行系统的编码通道中出现的顺序决定Y坐标的高低次序
		/// </summary>
		/// <returns></returns>
		IComparer<IView> _visualViewOrderComparer { get; }

		/// <summary>
		/// Value encodings of the parallel plot. Each one backs a series, as
		/// IParallelSeriesDataModel._getValueDefinition returns one of them.
		/// </summary>
		IValueEncodingDefinition[] _getValueDefinitions();
		/// <summary>
		/// Detail encodings of the parallel plot. These are typed as single-field detail
		/// definitions, while IParallelEncodingsDefinition holds the general
		/// IDetailEncodingDefinition.
		/// </summary>
		ISingleDataFieldDetailEncodingDefinition[] _getDetailDefinitions();
		/// <summary>
		/// The one category encoding that sets which category values, and so which axes, the plot
		/// has.
		/// </summary>
		IParallelCategoryEncodingDefinition _getCategoryEncodingDefinition();

		/// <summary>
		/// Plot configuration typed for the parallel plot.
		/// </summary>
		IParallelPlotConfigOption _getParallelPlotConfigOption();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 并列图 图表模型集合的接口
	/// </summary>
	public interface IParallelPlotModel : IPlotModel, IViewModel, IModel, IQueryInterface
	{
		/// <summary>
		/// 系列模型集合
		/// </summary>
		List<IParallelSeriesModel> seriesList { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 并列图Plot视图
	/// </summary>
	public interface IParallelPlotView : IPlotView, IView, IQueryInterface, IIdentityView, IViewModel, IModel
	{
		/// <summary>
		/// Views in the order used for drawing the plot. The order follows
		/// IParallelPlotDefinition._visualViewOrderComparer, which sets their vertical order from
		/// the order of the encoding channels.
		/// </summary>
		List<IView> _visualViews { get; }

		/// <summary>
		/// 返回Plot下的所有系列视图
		/// </summary>
		/// <returns>系列视图集合</returns>
		IParallelSeriesView[] _getParallelSeriesViews();

		/// <summary>
		/// 返回坐标轴视图
		/// </summary>
		/// <returns></returns>
		List<IParallelAxisView1> _axisViews();

		/// <summary>
		/// 脏布局
		/// </summary>
		void _dirtyLayout();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// ParallelPlot的数据点接口
	/// </summary>
	public interface IParallelPointDataModel : IPointDataModel, IDataModel, IQueryInterface
	{
		/// <summary>
		/// 返回所属类别值
		/// </summary>
		IParallelCategoryValueModel _getCategoryValue();

		/// <summary>
		/// 返回数值 
		/// </summary>
		/// <returns>数值模型</returns>
		IDimensionValue _getValue();

		/// <summary>
		/// 返回所属系列数据对象 
		/// </summary>
		/// <returns>系列数据对象</returns>
		IParallelSeriesDataModel _getSeries();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 平行图的点接口
	/// </summary>
	public interface IParallelPointModel : IPointModel, IViewModel, IModel, IQueryInterface
	{
		/// <summary>
		/// 类别维度
		/// </summary>
		string dimension { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 平行图的渲染点
	/// </summary>
	public interface IParallelPointView : IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel
	{
		/// <summary>
		/// 返回点
		/// </summary>
		/// <returns>点</returns>
		IPoint _getLocation();

		/// <summary>
		/// 渲染需要重绘
		/// </summary>
		void _dirtyLayout();

		/// <summary>
		/// The series view that owns this point.
		/// </summary>
		IParallelSeriesView _getParallelSeriesView();

		/// <summary>
		/// The category value, and so the axis, this point sits on.
		/// </summary>
		IParallelCategoryValueModel _getCategoryValue();

		/// <summary>
		/// The value of this point on its category's axis. IParallelAxisView1._toLocation turns it
		/// into a position.
		/// </summary>
		IDimensionValue _getValue();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 平行图的序列数据对象
	/// </summary>
	public interface IParallelSeriesDataModel : ISeriesDataModel, IDataModel, IQueryInterface, IGrouping<DataValueType>
	{
		/// <summary>
		/// 返回所属数值数据定义对象
		/// </summary>
		/// <returns>数值数据定义对象</returns>
		IValueEncodingDefinition _getValueDefinition();

		/// <summary>
		/// 返回数据点集合
		/// </summary>
		/// <returns>数据点集合</returns>
		IParallelPointDataModel[] _getParallelPoints();

		/// <summary>
		/// 返回是否为空值
		/// </summary>
		/// <returns>是否为空值</returns>
		bool _isNulls();

		/// <summary>
		/// 获取 ParallelPlot 数据对象
		/// </summary>
		/// <returns>ParallelPlot 数据对象</returns>
		IParallelPlotDataModel _getParallelPlot();

		/// <summary>
		/// ParallelPlot图的图元值 
		/// </summary>
		IDetailValue _getDetailValue();

		/// <summary>
		/// 返回Series对象的颜色渐变比例尺
		/// </summary>
		/// <returns>Series对象的颜色渐变比例尺</returns>
		ILinearGradientColorScale _getGradientColorScale();

		/// <summary>
		/// 为Series对象设置颜色渐变比例尺
		/// </summary>
		void _setGradientColorScale(ILinearGradientColorScale value);

		/// <summary>
		/// 返回图元序列的样式设置
		/// </summary>
		ISeriesStyleOption _getSeriesStyle();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 平行图系列模型
	/// </summary>
	public interface IParallelSeriesModel : ISeriesModel, IViewModel, IModel, IQueryInterface
	{
		/// <summary>
		/// Detail key that tells this series apart from the others in the plot.
		/// </summary>
		DataValueType detail { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 平行图序列视图
	/// </summary>
	public interface IParallelSeriesView : ISeriesView, IView, IQueryInterface, IHoverView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IViewModel, IModel
	{
		/// <summary>
		/// 获取 IParallelSeriesDataModel 对象
		/// </summary>
		/// <returns></returns>
		IParallelSeriesDataModel _getParallelSeriesDataModel();

		/// <summary>
		/// 获取 ParallelPlotView 视图对象
		/// </summary>
		/// <returns>PlotView 视图对象</returns>
		IParallelPlotView _getParallelPlotView();

		/// <summary>
		/// 返回数据点集合
		/// </summary>
		/// <returns>数据点集合</returns>
		IParallelPointView[] _getParallelPointViews();

		/// <summary>
		/// 是否有选占视图
		/// </summary>
		/// <returns>是否有选占视图</returns>
		bool _hasSelectedPointView();

		/// <summary>
		/// 配置集合
		/// </summary>
		IDataPointStyleOption _internalStyle();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// ParallelPlot下数值定义的类
	/// </summary>
	public interface IParallelValueEncodingDefinition : IValueEncodingDefinition, IEncodingDefinition, IEquatable<IEncodingDefinition>
	{
		/// <summary>
		/// 返回数据字段定义集
		/// </summary>
		/// <returns>数据字段定义集</returns>
		IDataFieldDefinition[] _getFieldDefinitions();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 表达式文法树的带括号的表达式(ParenthesizedExpression)
	/// </summary>
	public interface IParenthesizedExpressionSyntaxTree : IExpressionSyntaxTree
	{
		/// <summary>
		/// 表达式
		/// 注：对于二元表达式，如x>(y+z)，表达式文法树为：
		///     Binary
		///        x
		///        >
		///        Parenthesized
		///             Binary
		///                   y
		///                   +
		///                   z
		/// </summary>
		IExpressionSyntaxTree _expression { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 路径
	/// </summary>
	public interface IPath : IEquatable<IPath>
	{
		/// <summary>
		/// 路径expression
		/// </summary>
		string expression { get; }

		/// <summary>
		/// 原始命令
		/// </summary>
		List<IPathCommand> commands { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 不同平台包围盒计算，用于不同平台适配
	/// </summary>
	public interface IPathBoundRectangleBuilder
	{
		/// <summary>
		/// 计算不太复杂的纯attribute path的包围盒
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		IRectangle _buildPathBoundRectangle(IPath path);

		/// <summary>
		/// 应用Matrix后计算包围盒，需要先实现Matrix
		/// </summary>
		/// <param name="path"></param>
		/// <param name="matrixList"></param>
		/// <returns></returns>
		IRectangle _buildPathBoundRectangleByMatrix(IPath path, List<IMatrix> matrixList);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 用于生成IPath
	/// </summary>
	public interface IPathBuilder
	{
		/// <summary>
		/// 根据expression来生成IPath
		/// </summary>
		/// <param name="expression">svg path expression</param>
		/// <returns></returns>
		IPath _buildPathFromExpression(string expression);

		/// <summary>
		/// 根据指令来生成IPath，也可以先生成空IPath再调用命令创建器的_buildxxxPathCommand方法生成对应指令，最后调用addCommand方法将指令添加到IPath中
		/// </summary>
		/// <param name="commands">命令队列，可选项，可以先生成空IPath再调用命令创建器的_buildxxxPathCommand方法生成对应指令，最后调用addCommand方法将指令添加到IPath中</param>
		/// <returns></returns>
		IPath _buildPath(List<IPathCommand> commands = null);

		/// <summary>
		/// 用于生成矩形路径，先左上角开始顺时针遍历（左上右上右下左下），如果设置的角度有正旋转，则对应的角依次向右偏移1s2，3s4，4s1，1s1，2s2，3s3，4s4，1s2，2s3，3s4，4s1，最后再次闭合。
		/// 如果角度顺序和规定的不同，比如1s3 2s4 3s1 4s2，就可以认为是负旋转。负旋转就是正旋转的逆向偏移，1s4,2s1,3s2,4s3,1s1,2s2,3s3,4s4,1s4,2s1,3s2,4s3。
		/// 图元形状旋转，实则为四个角的位置变换，举例1s2与height交换的位置，交换一次长宽互变，两次长宽不变，角度x则变化x/90次。
		/// 当图形发生旋转后，IPath的formula可能会变化。
		/// </summary>
		/// <param name="leftTop">左上角坐标</param>
		/// <param name="rightTop">右上角坐标</param>
		/// <param name="rightBottom">右下角坐标</param>
		/// <param name="leftBottom">左下角坐标</param>
		/// <returns></returns>
		IPath _buildRectangle(IPoint leftTop, IPoint rightTop, IPoint rightBottom, IPoint leftBottom);

		/// <summary>
		/// 用于生成扇弧路径
		/// </summary>
		/// <param name="cx">中心位置横坐标</param>
		/// <param name="cy">中心位置纵坐标</param>
		/// <param name="radius">半径</param>
		/// <param name="startAngle">起始角</param>
		/// <param name="sweepAngle">弧线跨越角度</param>
		/// <returns></returns>
		IPath _buildArc(double cx, double cy, double radius, double startAngle, double sweepAngle);

		/// <summary>
		/// 用于生成环形扇弧路径
		/// </summary>
		/// <param name="cx">中心位置横坐标</param>
		/// <param name="cy">中心位置纵坐标</param>
		/// <param name="radius">半径</param>
		/// <param name="innerRadius">内半径</param>
		/// <param name="startAngle">起始角</param>
		/// <param name="sweepAngle">弧线跨越角度</param>
		/// <returns></returns>
		IPath _buildDonutSegment(double cx, double cy, double radius, double innerRadius, double startAngle, double sweepAngle);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 计算路径的回调
	/// </summary>
	public delegate IPath IPathCalculateCallback();
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 路径命令接口，路径来源有多种，只有规范数据模型才能控制路径生成，所以应该将命令先转换至统一的模式再固化到Path上，
	/// </summary>
	public interface IPathCommand : ICloneable<IPathCommand>, IEquatable<IPathCommand>
	{
		/// <summary>
		/// 路径命令类型
		/// </summary>
		PathCommandType Type { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 路径命令创建器创建器
	/// </summary>
	public interface IPathCommandBuilder
	{
		/// <summary>
		/// 根据expression来生成路径命令集合
		/// </summary>
		/// <param name="expression">svg path expression</param>
		System.Collections.Generic.List<IPathCommand> _buildPathCommands(string expression);

		/// <summary>
		/// 用于生成MoveTo命令
		/// </summary>
		/// <param name="x">横坐标</param>
		/// <param name="y">纵坐标</param>
		/// <param name="isRelative">是否相对</param>
		/// <param name="currentX">当前横坐标位置</param>
		/// <param name="currentY">当前纵坐标位置</param>
		/// <returns></returns>
		IMoveToPathCommand _buildMoveToPathCommand(double x, double y, bool isRelative = false, double currentX = 0, double currentY = 0);

		/// <summary>
		/// 用于生成LineTo命令
		/// </summary>
		/// <param name="x">终点横坐标</param>
		/// <param name="y">终点纵坐标</param>
		/// <param name="isRelative">是否相对</param>
		/// <param name="currentX">当前横坐标位置</param>
		/// <param name="currentY">当前纵坐标位置</param>
		/// <returns></returns>
		ILineToPathCommand _buildLineToPathCommand(double x, double y, bool isRelative = false, double currentX = 0, double currentY = 0);

		/// <summary>
		/// 用于生成横向LineTo命令
		/// </summary>
		/// <param name="x">终点横坐标</param>
		/// <param name="currentY">当前纵坐标</param>
		/// <param name="isRelative">是否相对</param>
		/// <param name="currentX">当前横坐标位置</param>
		/// <returns></returns>
		ILineToPathCommand _buildHorizontalLineToPathCommand(double x, double currentY, bool isRelative = false, double currentX = 0);

		/// <summary>
		/// 用于生成纵向LineTo命令
		/// </summary>
		/// <param name="y">终点纵坐标</param>
		/// <param name="currentX">当前横坐标位置</param>
		/// <param name="isRelative">是否相对</param>
		/// <param name="currentY">当前纵坐标位置</param>
		/// <returns></returns>
		ILineToPathCommand _buildVerticalLineToPathCommand(double y, double currentX, bool isRelative = false, double currentY = 0);

		/// <summary>
		/// 用于生成三阶贝塞尔曲线命令
		/// </summary>
		/// <param name="cx1">第一个控制点横坐标</param>
		/// <param name="cy1">第一个控制点的纵坐标</param>
		/// <param name="cx2">第二个控制点点横坐标</param>
		/// <param name="cy2">第二个控制点点纵坐标</param>
		/// <param name="ex">终点横坐标</param>
		/// <param name="ey">终点纵坐标</param>
		/// <param name="isRelative">是否相对</param>
		/// <param name="currentX">当前横坐标位置</param>
		/// <param name="currentY">当前纵坐标位置</param>
		/// <returns></returns>
		ICurveToPathCommand _buildCurveToPathCommand(double cx1, double cy1, double cx2, double cy2, double ex, double ey, bool isRelative = false, double currentX = 0, double currentY = 0);

		/// <summary>
		/// 用于生成平滑的三阶贝塞尔曲线命令，第一个控制点的横纵坐标由当前横纵坐标位置和前条命令计算得到
		/// </summary>
		/// <param name="cx2">第二个控制点横坐标</param>
		/// <param name="cy2">第二个控制点纵坐标</param>
		/// <param name="ex">终点横坐标</param>
		/// <param name="ey">终点纵坐标</param>
		/// <param name="lastCommand">前条命令</param>
		/// <param name="currentX">当前横坐标位置</param>
		/// <param name="currentY">当前纵坐标位置</param>
		/// <param name="isRelative">是否相对</param>
		/// <returns></returns>
		ICurveToPathCommand _buildSmoothCurveToPathCommand(double cx2, double cy2, double ex, double ey, IPathCommand lastCommand, double currentX, double currentY, bool isRelative = false);

		/// <summary>
		/// 用于生成二阶贝塞尔曲线命令
		/// </summary>
		/// <param name="cx">控制点横坐标</param>
		/// <param name="cy">控制点纵坐标</param>
		/// <param name="ex">终点横坐标</param>
		/// <param name="ey">终点纵坐标</param>
		/// <param name="isRelative">是否相对</param>
		/// <param name="currentX">当前横坐标位置</param>
		/// <param name="currentY">当前纵坐标位置</param>
		/// <returns></returns>
		IQuadraticCurveToPathCommand _buildQuadraticCurveToPathCommand(double cx, double cy, double ex, double ey, bool isRelative = false, double currentX = 0, double currentY = 0);

		/// <summary>
		/// 用于生成平滑的二阶贝塞尔曲线命令，控制点的横纵坐标由当前横纵坐标和前条命令计算得到
		/// </summary>
		/// <param name="ex">终点横坐标</param>
		/// <param name="ey">终点纵坐标</param>
		/// <param name="lastCommand">前条命令</param>
		/// <param name="currentX">当前横坐标位置</param>
		/// <param name="currentY">当前纵坐标位置</param>
		/// <param name="isRelative">是否相对</param>
		/// <returns></returns>
		IQuadraticCurveToPathCommand _buildSmoothQuadraticCurveToPathCommand(double ex, double ey, IPathCommand lastCommand, double currentX, double currentY, bool isRelative = false);

		/// <summary>
		/// 用于生成svg约定的弧线命令，用于生成椭圆弧线
		/// </summary>
		/// <param name="rx">x轴外半径</param>
		/// <param name="ry">y轴外半径</param>
		/// <param name="rotation">开始和结束之间的弧度的偏移，顺时针为正，逆时针为负</param>
		/// <param name="largeArc">值为0或1，1表示选择弧度大的一条弧线</param>
		/// <param name="sweep">值为0或1，1表示从起点到终点为顺时针方向</param>
		/// <param name="ex">终点横坐标</param>
		/// <param name="ey">终点纵坐标</param>
		/// <param name="isRelative">是否相对</param>
		/// <param name="currentX">当前横坐标位置</param>
		/// <param name="currentY">当前纵坐标位置</param>
		/// <returns></returns>
		ISvgArcPathCommand _buildSvgArcToPathCommand(double rx, double ry, double rotation, int largeArc, int sweep, double ex, double ey, bool isRelative = false, double currentX = 0, double currentY = 0);

		/// <summary>
		/// 用于生成canvas约定的弧线命令，用于生成椭圆弧线
		/// </summary>
		/// <param name="rx">x轴外半径</param>
		/// <param name="ry">y轴外半径</param>
		/// <param name="rotation">开始和结束之间的弧度的偏移</param>
		/// <param name="cx">中心横坐标</param>
		/// <param name="cy">中心纵坐标</param>
		/// <param name="startAngle">起始角度</param>
		/// <param name="sweepAngle">扫过的角度</param>
		/// <param name="counterclockwise">0表示顺时针方向，1表示逆时针方向</param>
		/// <returns></returns>
		ICanvasArcPathCommand _buildCanvasArcToPathCommand(double rx, double ry, double rotation, double cx, double cy, double startAngle, double sweepAngle, int counterclockwise);

		/// <summary>
		/// 用于生成闭合命令
		/// </summary>
		/// <returns></returns>
		IClosePathCommand _buildClosePathCommand();
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 路径区域
	/// </summary>
	public interface IPathRegion : IRegion, IEquatable<IRegion>
	{
		/// <summary>
		/// 路径
		/// </summary>
		IPath path { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// DataVisualization的渲染引擎元素，path
	/// </summary>
	public interface IPathRenderEngineElement : IRenderEngineElement
	{
		/// <summary>
		/// 路径
		/// </summary>
		IPath path { get; }

		/// <summary>
		/// 路径的闭合方式
		/// </summary>
		PathFillType fillType { get; }

		/// <summary>
		/// 端点的样式
		/// </summary>
		LineCap lineCap { get; }

		/// <summary>
		/// 线条的连接样式
		/// </summary>
		LineJoin lineJoin { get; }

		/// <summary>
		/// 填充色
		/// </summary>
		double? fillOpacity { get; set; }

		/// <summary>
		/// 填充色
		/// </summary>
		IColor fill { get; set; }

		/// <summary>
		/// 边框颜色
		/// </summary>
		double? strokeOpacity { get; set; }

		/// <summary>
		/// 边框颜色
		/// </summary>
		IColor stroke { get; set; }

		/// <summary>
		/// 边框线条的宽度
		/// </summary>
		double? strokeWidth { get; set; }

		/// <summary>
		/// 边框线条的虚线
		/// </summary>
		string strokeDasharray { get; set; }

		/// <summary>
		/// 是否对线条应用缩放
		/// </summary>
		bool? scalingStroke { get; set; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 可以表示为路径命令的图像元素(SVG path)
	/// </summary>
	public interface IPathSymbol : ISymbol
	{
		/// <summary>
		/// 小图标的路径数据元素
		/// </summary>
		IPath path { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// A pattern piece made of a path string and the style used to draw it. IPatternColor builds a
	/// pattern from a list of these. Two pieces are compared through IEquatable, which affects how
	/// pattern colours are compared.
	/// </summary>
	public interface IPathWithStyle : IEquatable<IPathWithStyle>
	{
		/// <summary>
		/// 图案的绘图样式 
		/// 
		/// </summary>
		IStyle style { get; set; }

		/// <summary>
		/// 图案的路径
		/// 由于底层画布可能不支持path类型，而是支持类似于paths：[{fill:"red",path:"M 10,10 L 50, 10"}]的数据类型
		/// 因此图案的路径应该是字符串类型的
		///  
		/// </summary>
		string content { get; set; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 图案填充色
	/// </summary>
	public interface IPatternColor : IColor, IEquatable<IColor>
	{
		/// <summary>
		/// 图案背景色
		/// </summary>
		IColor backgroundColor { get; }

		/// <summary>
		/// 图案
		/// </summary>
		List<IPathWithStyle> pattern { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// PlotAreaViewDefinition接口
	/// </summary>
	public interface IPlotAreaDefinition : IDefinition
	{
		/// <summary>
		/// 返回Plot配置列表
		/// </summary>
		/// <returns></returns>
		System.Collections.Generic.List<IPlotOption> _plotOptions { get; }

		/// <summary>
		/// 返回PlotAreaView的创造者
		/// </summary>
		/// <returns></returns>
		IPlotAreaViewBuilderCallback _plotAreaViewBuilderCallback { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// IPlotAreaDefinition创建器
	/// </summary>
	public interface IPlotAreaDefinitionBuilder : IQueryInterface
	{
		/// <summary>
		/// 根据Plot配置列表来创建IPlotAreaDefinition
		/// </summary>
		/// <param name="dvDefinition">IDvDefinition</param>
		/// <param name="plotAreaOption">IPlotAreaOption</param>
		/// <param name="plotOptions">Plot配置列表</param>
		/// <returns></returns>
		IPlotAreaDefinition _buildPlotAreaDefinition(IDvDefinition dvDefinition, IPlotAreaOption plotAreaOption, System.Collections.Generic.List<IPlotOption> plotOptions);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// PlotArea视图模型接口
	/// </summary>
	public interface IPlotAreaModel : IViewModel, IModel, IQueryInterface
	{
		/// <summary>
		/// 行索引
		/// </summary>
		int row { get; }

		/// <summary>
		/// 列索引
		/// </summary>
		int column { get; }

		/// <summary>
		/// 图例视图集合
		/// </summary>
		List<ILegendModel> legends { get; }

		/// <summary>
		/// PlotsPane视图集合
		/// </summary>
		List<IPlotsPaneModel> plotsPanes { get; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// PlotArea视图
	/// </summary>
	public interface IPlotAreaView : ILayoutListView, IBorderedRectangleView, IRectangleView, IView, IQueryInterface, IIdentityView, IDisposable, IQueryShowTrackerViewModel, IQueryShowViewModel<IShowTrackerViewModel>, IViewModel, IModel
	{
		/// <summary>
		/// Colour iterator shared by the plot area.
		/// </summary>
		IColorIterator _colorIterator { get; }

		/// <summary>
		/// 返回PlotAreaDefinition
		/// </summary>
		/// <returns>返回PlotAreaDefinition</returns>
		IPlotAreaDefinition _getDefinition();

		/// <summary>
		/// 返回Dv视图
		/// </summary>
		/// <returns>返回Dv视图</returns>
		IDvView _getDvView();

		/// <summary>
		/// 返回区域图集合
		/// </summary>
		/// <returns>返回区域图集合</returns>
		System.Collections.Generic.List<IPlotView> _getPlotViews();

		/// <summary>
		/// 返回图例集合
		/// </summary>
		/// <returns>返回图例集合</returns>
		System.Collections.Generic.List<ILegendView> _getLegendViews();

		/// <summary>
		/// 根据提供的数据块来加载数据
		/// </summary>
		/// <param name="dataSources">数据块，用以获取可以被渲染的数据</param>
		void _loadDataSources(IDataSourceDictionary dataSources);

		/// <summary>
		/// 调用布局接口
		/// </summary>
		void _layoutData();

		/// <summary>
		/// 数据发生变化
		/// </summary>
		/// <returns></returns>
		bool _isDataDirty { get; set; }
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// PlotAreaView创造者
	/// </summary>
	/// <param name="ownerView">IDvView</param>
	/// <param name="definition">IPlotAreaDefinition</param>
	/// <returns></returns>
	public delegate IPlotAreaView IPlotAreaViewBuilderCallback(IDvView ownerView, IPlotAreaDefinition definition);
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 绘图颜色选取策略
	/// </summary>
	public interface IPlotColorPolicy
	{
		/// <summary>
		/// 根据视图与系列获取颜色
		/// </summary>
		/// <param name="view"></param>
		/// <returns></returns>
		IColor _buildColor(IView view);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// IPlotColorPolicy创建器
	/// </summary>
	public interface IPlotColorPolicyBuilder : IQueryInterface
	{
		/// <summary>
		/// 根据Plot创建颜色策略
		/// </summary>
		/// <param name="plotView">IPlotView</param>
		/// <param name="pluginOption">Plugin插件配置</param>
		/// <returns></returns>
		IPlotColorPolicy _buildPlotColorPolicy(IPlotView plotView, IConfigPluginOption pluginOption);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Plot的数据生成器
	/// </summary>
	public interface IPlotDataBuilder
	{
		/// <summary>
		/// 根据plotDefinition和dataSlices创建PlotDataModel
		/// </summary>
		/// <param name="plotDefinition"></param>
		/// <param name="dataSlices"></param>
		/// <returns></returns>
		IPlotDataModel _buildPlotData(IPlotDefinition plotDefinition, IDataSlices dataSlices);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// PlotDataLabelView列表布局接口
	/// </summary>
	public interface IPlotDataLabelViewListLayoutPolicy
	{
		/// <summary>
		/// PlotDataLabelView列表布局接口
		/// </summary>
		/// <param name="render">渲染</param>
		/// <param name="labels">IDataLabelView列表</param>
		/// <param name="context">IRenderContext</param>
		void _layoutDataLabelViewList(IRender render, List<IDataLabelView> labels, IRenderContext context);
	}
}

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// 包含数据点模型的数据模型
	/// </summary>
	public interface IPlotDataModel : IDataModel, IQueryInterface
	{
		/// <summary>
		/// 当前PlotDataModel的PlotDefinition
		/// </summary>
		/// <returns></returns>
		IPlotDefinition _definition();

		/// <summary>
		/// 当前PlotDataModel的数据点集合（无分图元、无分组）
		/// </summary>
		/// <returns></returns>
		List<IPointDataModel> _points();

		/// <summary>
		/// 初始化
		/// </summary>
		void _initialize();
	}
}
