using GrapeCity.DataVisualization.Chart;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Options {

    /// <summary>
    /// Population variants divide by n and the plain StandardDeviation and Variance by n-1;
    /// CountOfAll and CountDistinct are kept apart from Count.
    /// </summary>
    public enum Aggregate {
        List,
        Sum,
        Count,
        Average,
        Max,
        Min,
        Range,
        StandardDeviation,
        Variance,
        PopulationStandardDeviation,
        PopulationVariance,
        CountOfAll,
        CountDistinct
    }

    /// <summary>
    /// Member order sets the values; Linear is 0, the default.
    /// </summary>
    public enum AnimationEasing {
        /// <summary>
        /// linear [3]thon:animation-easing-linear
        /// [4]ruby:animation_easing_linear
        /// [5]node:animationEasingLinear
        /// [6]ios:AnimationEasingLinear
        /// [7]android:AnimationEasingLinear
        /// [8]csharp:AnimationEasingLinear
        /// [9]java:AnimationEasingLinear
        /// [10]swft:AnimationEasingLinear
        /// undefined 线性
        /// </summary>
        Linear,

        /// <summary>
        /// [3]thon:animation-easing-swing
        /// [4]ruby:animation_easing_swing
        /// [5]node:animationEasingSwing
        /// [6]ios:AnimationEasingSwing
        /// [7]android:AnimationEasingSwing
        /// [8]csharp:AnimationEasingSwing
        /// [9]java:AnimationEasingSwing
        /// [10]swft:AnimationEasingSwing
        /// 默认动画缓动模式
        /// &lt; a href="http://api.jqueryui.com/easings/#swing" target="showcode"&gt;&lt;img src="graphic/animation-easing-swing.gif"/&gt;&lt;/a&gt;
        /// </summary>
        Swing,

        /// <summary>
        /// [3]thon:animation-easing-easeinquad
        /// [4]ruby:animation_easing_easeinquad
        /// [5]node:animationEasingEaseInQuad
        /// [6]ios:AnimationEasingEaseInQuad
        /// [7]android:AnimationEasingEaseInQuad
        /// [8]csharp:AnimationEasingEaseInQuad
        /// [9]java:AnimationEasingEaseInQuad
        /// [10]swft:AnimationEasingEaseInQuad
        /// &lt; a href="http://api.jqueryui.com/easings/#easeInQuad" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeinquad.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseInQuad,

        /// <summary>
        /// [3]thon:animation-easing-easeoutquad
        /// [4]ruby:animation_easing_easeoutquad
        /// [5]node:animationEasingEaseOutQuad
        /// [6]ios:AnimationEasingEaseOutQuad
        /// [7]android:AnimationEasingEaseOutQuad
        /// [8]csharp:AnimationEasingEaseOutQuad
        /// [9]java:AnimationEasingEaseOutQuad
        /// [10]swft:AnimationEasingEaseOutQuad
        /// &lt; a href="http://api.jqueryui.com/easings/#easeOutQuad" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeoutquad.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseOutQuad,

        /// <summary>
        /// [3]thon:animation-easing-easeinoutquad
        /// [4]ruby:animation_easing_easeinoutquad
        /// [5]node:animationEasingEaseInOutQuad
        /// [6]ios:AnimationEasingEaseInOutQuad
        /// [7]android:AnimationEasingEaseInOutQuad
        /// [8]csharp:AnimationEasingEaseInOutQuad
        /// [9]java:AnimationEasingEaseInOutQuad
        /// [10]swft:AnimationEasingEaseInOutQuad
        /// &lt; a href="http://api.jqueryui.com/easings/#easeInOutQuad" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeinoutquad.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseInOutQuad,

        /// <summary>
        /// [3]thon:animation-easing-easeincubic
        /// [4]ruby:animation_easing_easeincubic
        /// [5]node:animationEasingEaseInCubic
        /// [6]ios:AnimationEasingEaseInCubic
        /// [7]android:AnimationEasingEaseInCubic
        /// [8]csharp:AnimationEasingEaseInCubic
        /// [9]java:AnimationEasingEaseInCubic
        /// [10]swft:AnimationEasingEaseInCubic
        /// &lt; a href="http://api.jqueryui.com/easings/#easeInCubic" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeincubic.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseInCubic,

        /// <summary>
        /// [3]thon:animation-easing-easeoutcubic
        /// [4]ruby:animation_easing_easeoutcubic
        /// [5]node:animationEasingEaseOutCubic
        /// [6]ios:AnimationEasingEaseOutCubic
        /// [7]android:AnimationEasingEaseOutCubic
        /// [8]csharp:AnimationEasingEaseOutCubic
        /// [9]java:AnimationEasingEaseOutCubic
        /// [10]swft:AnimationEasingEaseOutCubic
        /// &lt; a href="http://api.jqueryui.com/easings/#easeOutCubic" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeoutcubic.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseOutCubic,

        /// <summary>
        /// [3]thon:animation-easing-easeinoutcubic
        /// [4]ruby:animation_easing_easeinoutcubic
        /// [5]node:animationEasingEaseInOutCubic
        /// [6]ios:AnimationEasingEaseInOutCubic
        /// [7]android:AnimationEasingEaseInOutCubic
        /// [8]csharp:AnimationEasingEaseInOutCubic
        /// [9]java:AnimationEasingEaseInOutCubic
        /// [10]swft:AnimationEasingEaseInOutCubic
        /// &lt; a href="http://api.jqueryui.com/easings/#easeInOutCubic" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeinoutcubic.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseInOutCubic,

        /// <summary>
        /// [3]thon:animation-easing-easeinquart
        /// [4]ruby:animation_easing_easeinquart
        /// [5]node:animationEasingEaseInQuart
        /// [6]ios:AnimationEasingEaseInQuart
        /// [7]android:AnimationEasingEaseInQuart
        /// [8]csharp:AnimationEasingEaseInQuart
        /// [9]java:AnimationEasingEaseInQuart
        /// [10]swft:AnimationEasingEaseInQuart
        /// &lt; a href="http://api.jqueryui.com/easings/#easeInQuart" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeinquart.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseInQuart,

        /// <summary>
        /// [3]thon:animation-easing-easeoutquart
        /// [4]ruby:animation_easing_easeoutquart
        /// [5]node:animationEasingEaseOutQuart
        /// [6]ios:AnimationEasingEaseOutQuart
        /// [7]android:AnimationEasingEaseOutQuart
        /// [8]csharp:AnimationEasingEaseOutQuart
        /// [9]java:AnimationEasingEaseOutQuart
        /// [10]swft:AnimationEasingEaseOutQuart
        /// &lt; a href="http://api.jqueryui.com/easings/#easeOutQuart" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeoutquart.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseOutQuart,

        /// <summary>
        /// [3]thon:animation-easing-easeinoutquart
        /// [4]ruby:animation_easing_easeinoutquart
        /// [5]node:animationEasingEaseInOutQuart
        /// [6]ios:AnimationEasingEaseInOutQuart
        /// [7]android:AnimationEasingEaseInOutQuart
        /// [8]csharp:AnimationEasingEaseInOutQuart
        /// [9]java:AnimationEasingEaseInOutQuart
        /// [10]swft:AnimationEasingEaseInOutQuart
        /// &lt; a href="http://api.jqueryui.com/easings/#easeInOutQuart" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeinoutquart.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseInOutQuart,

        /// <summary>
        /// [3]thon:animation-easing-easeinquint
        /// [4]ruby:animation_easing_easeinquint
        /// [5]node:animationEasingEaseInQuint
        /// [6]ios:AnimationEasingEaseInQuint
        /// [7]android:AnimationEasingEaseInQuint
        /// [8]csharp:AnimationEasingEaseInQuint
        /// [9]java:AnimationEasingEaseInQuint
        /// [10]swft:AnimationEasingEaseInQuint
        /// &lt; a href="http://api.jqueryui.com/easings/#easeInQuint" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeinquint.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseInQuint,

        /// <summary>
        /// [3]thon:animation-easing-easeoutquint
        /// [4]ruby:animation_easing_easeoutquint
        /// [5]node:animationEasingEaseOutQuint
        /// [6]ios:AnimationEasingEaseOutQuint
        /// [7]android:AnimationEasingEaseOutQuint
        /// [8]csharp:AnimationEasingEaseOutQuint
        /// [9]java:AnimationEasingEaseOutQuint
        /// [10]swft:AnimationEasingEaseOutQuint
        /// &lt; a href="http://api.jqueryui.com/easings/#easeOutQuint" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeoutquint.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseOutQuint,

        /// <summary>
        /// [3]thon:animation-easing-easeinoutquint
        /// [4]ruby:animation_easing_easeinoutquint
        /// [5]node:animationEasingEaseInOutQuint
        /// [6]ios:AnimationEasingEaseInOutQuint
        /// [7]android:AnimationEasingEaseInOutQuint
        /// [8]csharp:AnimationEasingEaseInOutQuint
        /// [9]java:AnimationEasingEaseInOutQuint
        /// [10]swft:AnimationEasingEaseInOutQuint
        /// &lt; a href="http://api.jqueryui.com/easings/#easeInOutQuint" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeinoutquint.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseInOutQuint,

        /// <summary>
        /// [3]thon:animation-easing-easeinsine
        /// [4]ruby:animation_easing_easeinsine
        /// [5]node:animationEasingEaseInSine
        /// [6]ios:AnimationEasingEaseInSine
        /// [7]android:AnimationEasingEaseInSine
        /// [8]csharp:AnimationEasingEaseInSine
        /// [9]java:AnimationEasingEaseInSine
        /// [10]swft:AnimationEasingEaseInSine
        /// &lt; a href="http://api.jqueryui.com/easings/#easeInSine" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeinsine.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseInSine,

        /// <summary>
        /// [3]thon:animation-easing-easeoutsine
        /// [4]ruby:animation_easing_easeoutsine
        /// [5]node:animationEasingEaseOutSine
        /// [6]ios:AnimationEasingEaseOutSine
        /// [7]android:AnimationEasingEaseOutSine
        /// [8]csharp:AnimationEasingEaseOutSine
        /// [9]java:AnimationEasingEaseOutSine
        /// [10]swft:AnimationEasingEaseOutSine
        /// &lt; a href="http://api.jqueryui.com/easings/#easeOutSine" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeoutsine.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseOutSine,

        /// <summary>
        /// [3]thon:animation-easing-easeinoutsine
        /// [4]ruby:animation_easing_easeinoutsine
        /// [5]node:animationEasingEaseInOutSine
        /// [6]ios:AnimationEasingEaseInOutSine
        /// [7]android:AnimationEasingEaseInOutSine
        /// [8]csharp:AnimationEasingEaseInOutSine
        /// [9]java:AnimationEasingEaseInOutSine
        /// [10]swft:AnimationEasingEaseInOutSine
        /// &lt; a href="http://api.jqueryui.com/easings/#easeInOutSine" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeinoutsine.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseInOutSine,

        /// <summary>
        /// [3]thon:animation-easing-easeinexpo
        /// [4]ruby:animation_easing_easeinexpo
        /// [5]node:animationEasingEaseInExpo
        /// [6]ios:AnimationEasingEaseInExpo
        /// [7]android:AnimationEasingEaseInExpo
        /// [8]csharp:AnimationEasingEaseInExpo
        /// [9]java:AnimationEasingEaseInExpo
        /// [10]swft:AnimationEasingEaseInExpo
        /// &lt; a href="http://api.jqueryui.com/easings/#easeInExpo" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeinexpo.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseInExpo,

        /// <summary>
        /// [3]thon:animation-easing-easeoutexpo
        /// [4]ruby:animation_easing_easeoutexpo
        /// [5]node:animationEasingEaseOutExpo
        /// [6]ios:AnimationEasingEaseOutExpo
        /// [7]android:AnimationEasingEaseOutExpo
        /// [8]csharp:AnimationEasingEaseOutExpo
        /// [9]java:AnimationEasingEaseOutExpo
        /// [10]swft:AnimationEasingEaseOutExpo
        /// &lt; a href="http://api.jqueryui.com/easings/#easeOutExpo" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeoutexpo.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseOutExpo,

        /// <summary>
        /// [3]thon:animation-easing-easeinoutexpo
        /// [4]ruby:animation_easing_easeinoutexpo
        /// [5]node:animationEasingEaseInOutExpo
        /// [6]ios:AnimationEasingEaseInOutExpo
        /// [7]android:AnimationEasingEaseInOutExpo
        /// [8]csharp:AnimationEasingEaseInOutExpo
        /// [9]java:AnimationEasingEaseInOutExpo
        /// [10]swft:AnimationEasingEaseInOutExpo
        /// &lt; a href="http://api.jqueryui.com/easings/#easeInOutExpo" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeinoutexpo.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseInOutExpo,

        /// <summary>
        /// [3]thon:animation-easing-easeincirc
        /// [4]ruby:animation_easing_easeincirc
        /// [5]node:animationEasingEaseInCirc
        /// [6]ios:AnimationEasingEaseInCirc
        /// [7]android:AnimationEasingEaseInCirc
        /// [8]csharp:AnimationEasingEaseInCirc
        /// [9]java:AnimationEasingEaseInCirc
        /// [10]swft:AnimationEasingEaseInCirc
        /// &lt; a href="http://api.jqueryui.com/easings/#easeInCirc" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeincirc.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseInCirc,

        /// <summary>
        /// [3]thon:animation-easing-easeoutcirc
        /// [4]ruby:animation_easing_easeoutcirc
        /// [5]node:animationEasingEaseOutCirc
        /// [6]ios:AnimationEasingEaseOutCirc
        /// [7]android:AnimationEasingEaseOutCirc
        /// [8]csharp:AnimationEasingEaseOutCirc
        /// [9]java:AnimationEasingEaseOutCirc
        /// [10]swft:AnimationEasingEaseOutCirc
        /// &lt; a href="http://api.jqueryui.com/easings/#easeOutCirc" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeoutcirc.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseOutCirc,

        /// <summary>
        /// [3]thon:animation-easing-easeinoutcirc
        /// [4]ruby:animation_easing_easeinoutcirc
        /// [5]node:animationEasingEaseInOutCirc
        /// [6]ios:AnimationEasingEaseInOutCirc
        /// [7]android:AnimationEasingEaseInOutCirc
        /// [8]csharp:AnimationEasingEaseInOutCirc
        /// [9]java:AnimationEasingEaseInOutCirc
        /// [10]swft:AnimationEasingEaseInOutCirc
        /// &lt; a href="http://api.jqueryui.com/easings/#easeInOutCirc" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeinoutcirc.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseInOutCirc,

        /// <summary>
        /// [3]thon:animation-easing-easeinback
        /// [4]ruby:animation_easing_easeinback
        /// [5]node:animationEasingEaseInBack
        /// [6]ios:AnimationEasingEaseInBack
        /// [7]android:AnimationEasingEaseInBack
        /// [8]csharp:AnimationEasingEaseInBack
        /// [9]java:AnimationEasingEaseInBack
        /// [10]swft:AnimationEasingEaseInBack
        /// &lt; a href="http://api.jqueryui.com/easings/#easeInBack" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeinback.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseInBack,

        /// <summary>
        /// [3]thon:animation-easing-easeoutback
        /// [4]ruby:animation_easing_easeoutback
        /// [5]node:animationEasingEaseOutBack
        /// [6]ios:AnimationEasingEaseOutBack
        /// [7]android:AnimationEasingEaseOutBack
        /// [8]csharp:AnimationEasingEaseOutBack
        /// [9]java:AnimationEasingEaseOutBack
        /// [10]swft:AnimationEasingEaseOutBack
        /// &lt; a href="http://api.jqueryui.com/easings/#easeOutBack" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeoutback.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseOutBack,

        /// <summary>
        /// [3]thon:animation-easing-easeinoutback
        /// [4]ruby:animation_easing_easeinoutback
        /// [5]node:animationEasingEaseInOutBack
        /// [6]ios:AnimationEasingEaseInOutBack
        /// [7]android:AnimationEasingEaseInOutBack
        /// [8]csharp:AnimationEasingEaseInOutBack
        /// [9]java:AnimationEasingEaseInOutBack
        /// [10]swft:AnimationEasingEaseInOutBack
        /// &lt; a href="http://api.jqueryui.com/easings/#easeInOutBack" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeinoutback.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseInOutBack,

        /// <summary>
        /// [3]thon:animation-easing-easeinbounce
        /// [4]ruby:animation_easing_easeinbounce
        /// [5]node:animationEasingEaseInBounce
        /// [6]ios:AnimationEasingEaseInBounce
        /// [7]android:AnimationEasingEaseInBounce
        /// [8]csharp:AnimationEasingEaseInBounce
        /// [9]java:AnimationEasingEaseInBounce
        /// [10]swft:AnimationEasingEaseInBounce
        /// &lt; a href="http://api.jqueryui.com/easings/#easeInBounce" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeinbounce.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseInBounce,

        /// <summary>
        /// [3]thon:animation-easing-easeoutbounce
        /// [4]ruby:animation_easing_easeoutbounce
        /// [5]node:animationEasingEaseOutBounce
        /// [6]ios:AnimationEasingEaseOutBounce
        /// [7]android:AnimationEasingEaseOutBounce
        /// [8]csharp:AnimationEasingEaseOutBounce
        /// [9]java:AnimationEasingEaseOutBounce
        /// [10]swft:AnimationEasingEaseOutBounce
        /// &lt; a href="http://api.jqueryui.com/easings/#easeOutBounce" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeoutbounce.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseOutBounce,

        /// <summary>
        /// [3]thon:animation-easing-easeinoutbounce
        /// [4]ruby:animation_easing_easeinoutbounce
        /// [5]node:animationEasingEaseInOutBounce
        /// [6]ios:AnimationEasingEaseInOutBounce
        /// [7]android:AnimationEasingEaseInOutBounce
        /// [8]csharp:AnimationEasingEaseInOutBounce
        /// [9]java:AnimationEasingEaseInOutBounce
        /// [10]swft:AnimationEasingEaseInOutBounce
        /// &lt; a href="http://api.jqueryui.com/easings/#easeInOutBounce" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeinoutbounce.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseInOutBounce,

        /// <summary>
        /// [3]thon:animation-easing-easeinelastic
        /// [4]ruby:animation_easing_easeinelastic
        /// [5]node:animationEasingEaseInElastic
        /// [6]ios:AnimationEasingEaseInElastic
        /// [7]android:AnimationEasingEaseInElastic
        /// [8]csharp:AnimationEasingEaseInElastic
        /// [9]java:AnimationEasingEaseInElastic
        /// [10]swft:AnimationEasingEaseInElastic
        /// &lt; a href="http://api.jqueryui.com/easings/#easeInElastic" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeinelastic.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseInElastic,

        /// <summary>
        /// [3]thon:animation-easing-easeoutelastic
        /// [4]ruby:animation_easing_easeoutelastic
        /// [5]node:animationEasingEaseOutElastic
        /// [6]ios:AnimationEasingEaseOutElastic
        /// [7]android:AnimationEasingEaseOutElastic
        /// [8]csharp:AnimationEasingEaseOutElastic
        /// [9]java:AnimationEasingEaseOutElastic
        /// [10]swft:AnimationEasingEaseOutElastic
        /// &lt; a href="http://api.jqueryui.com/easings/#easeOutElastic" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeoutelastic.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseOutElastic,

        /// <summary>
        /// [3]thon:animation-easing-easeinoutelastic
        /// [4]ruby:animation_easing_easeinoutelastic
        /// [5]node:animationEasingEaseInOutElastic
        /// [6]ios:AnimationEasingEaseInOutElastic
        /// [7]android:AnimationEasingEaseInOutElastic
        /// [8]csharp:AnimationEasingEaseInOutElastic
        /// [9]java:AnimationEasingEaseInOutElastic
        /// [10]swft:AnimationEasingEaseInOutElastic
        /// &lt; a href="http://api.jqueryui.com/easings/#easeInOutElastic" target="showcode"&gt;&lt;img src="graphic/animation-easing-easeinoutelastic.gif"/&gt;&lt;/a&gt;
        /// </summary>
        EaseInOutElastic
    }

    /// <summary>
    /// All, Point and Group are the animation modes.
    /// </summary>
    public enum AnimationMode {
        All,
        Point,
        Group
    }

    /// <summary>
    /// Center, Left and Right align horizontally; Middle, Top and Bottom align vertically.
    /// </summary>
    public enum AnnotationAlign {
        /// <summary>
        /// 中心对齐
        /// </summary>
        Center,
        /// <summary>
        /// 左对齐
        /// </summary>
        Left,
        /// <summary>
        /// 右对齐
        /// </summary>
        Right,
        /// <summary>
        /// 垂直上中心对齐
        /// </summary>
        Middle,
        /// <summary>
        /// 垂直上端对齐
        /// </summary>
        Top,
        /// <summary>
        /// 垂直下端对齐
        /// </summary>
        Bottom
    }

    /// <summary>
    /// Sets what the annotation is positioned against.
    /// </summary>
    public enum AnnotationAttachment {
        DataPoint,
        PlotCoordinate,
        ClientCoordinate
    }

    /// <summary>
    /// Center, Inside and Outside place the annotation relative to its target.
    /// </summary>
    public enum AnnotationPosition {
        Center,
        Inside,
        Outside
    }

    /// <summary>
    /// Each member names a shape of annotation.
    /// </summary>
    public enum AnnotationType {
        Rectangle,
        Ellipse,
        Line,
        Image,
        Text,
        Polygon,
        Path
    }

 

    /// <summary>
    /// The axis layout modes: Cartesian, Radial and Polygonal.
    /// </summary>
    public enum AxisMode {
        Cartesian,
        Radial,
        Polygonal
    }

    /// <summary>
    /// None is 0 and means the position is decided automatically.
    /// </summary>
    public enum AxisPosition {

        /// <summary>
        /// thon:none
        /// [4]ruby:none
        /// [5]node:none
        /// [6]ios:None
        /// [7]android:None
        /// [8]csharp:None
        /// [9]java:None
        /// [10]swft:None
        /// 自动
        /// </summary>
        None,
        /// <summary>
        /// thon:near
        /// [4]ruby:near
        /// [5]node:near
        /// [6]ios:Near
        /// [7]android:Near
        /// [8]csharp:Near
        /// [9]java:Near
        /// [10]swft:Near
        /// 左/下
        /// </summary>
        Near,
        /// <summary>
        /// thon:far
        /// [4]ruby:far
        /// [5]node:far
        /// [6]ios:Far
        /// [7]android:Far
        /// [8]csharp:Far
        /// [9]java:Far
        /// [10]swft:Far
        /// 右/上
        /// </summary>
        Far
    }

    /// <summary>
    /// Only two axis kinds, X and Y.
    /// </summary>
    public enum AxisType {
        X,
        Y
    }

    /// <summary>
    /// Fit keeps labels inside the coordinate system; Clip cuts them off at the clip bound.
    /// </summary>
    public enum ClippingMode {
        /// <summary>
        /// 不约束标签
        /// </summary>
        None,

        /// <summary>
        /// 约束标签边界到坐标系边界内，标签边界不允许超出坐标系
        /// </summary>
        Fit,

        /// <summary>
        /// 约束标签边界到坐标系边界加上裁剪边界后的边界内，当标签边界超出坐标系边界达到裁剪边界时，裁剪标签
        /// </summary>
        Clip
    }

    /// <summary>
    /// Matches the type returned by IColorOption.
    /// </summary>
    public enum ColorOptionType {
        Linear,
        Radial,
        CssColor,
        Pattern
    }

    /// <summary>
    /// Custom uses IConcatOption.customArray.
    /// </summary>
    public enum ConcatType {
        Start,
        End,
        GroupStart,
        GroupEnd,
        Custom
    }

    /// <summary>
    /// Always and Auto control when the connecting line is shown.
    /// </summary>
    public enum ConnectingLineType {
        Always,
        Auto
    }

    /// <summary>
    /// The angle can follow the Y axis, run across it, or stay horizontal.
    /// </summary>
    public enum DataLabelAngleType {
        ParallelToY,
        PerpendicularToY,
        Horizontal
    }

    /// <summary>
    /// Near, Center and Far along one axis.
    /// </summary>
    public enum DataLabelAxisPlacement {
        Near,
        Center,
        Far
    }

    /// <summary>
    /// Bubble and Balloon shapes.
    /// </summary>
    public enum DataLabelShapeType {
        Bubble,
        Balloon
    }

    /// <summary>
    /// Unknown is 0, the default.
    /// </summary>
    public enum DataType {
        Unknown,
        Object,
        String,
        Number,
        Boolean,
        Date,
        Array
    }

    /// <summary>
    /// Units run from smallest to largest, so comparing values compares unit sizes.
    /// </summary>
    public enum DateMode {
        MilliSecond,
        Second,
        Minute,
        Hour,
        Day,
        Week,
        Month,
        Year
    }

    /// <summary>
    /// Group, Total and Trellis levels.
    /// </summary>
    public enum DetailLevel {
        Group,
        Total,
        Trellis
    }

    /// <summary>
    /// The low eight bits hold the base element and the bits above them hold a sub-kind, so (value
    /// &amp; 0xFF) recovers the parent; for example AxisTitle is (2 &lt;&lt; 8) | 9 = 521, and 521
    /// &amp; 0xFF is 9, Axis.
    /// </summary>
    public enum ElementType {
        Control = 0,
        Header = 1,
        Footter = 2,
        PlotArea = 3,
        Legend = 4,
        LegendItem = (1 << 8) | Legend,
        LegendTitle = (2 << 8) | Legend,
        LegendItemSymbol = (3 << 8) | Legend,
        LegendItemLabel = (4 << 8) | Legend,
        PlotsPane = 5,
        Plot = 6,
        /// <summary>
        /// [3]thon:FigureBase
        /// </summary>
        DataPoint = 7,
        /// <summary>
        /// Shares its low byte with DataPoint, so a check on the low byte alone treats a data label
        /// as a data point.
        /// </summary>
        DataPointLabel = (1 << 8) | DataPoint,
        Series = 8,
        Axis = 9,
        AxisLabel = (1 << 8) | Axis,
        AxisTitle = (2 << 8) | Axis,
        AxisUnitLabel = (3 << 8) | Axis,
        GridLine = 10,
        /// <summary>
        /// Trellis is 16, not 11, so its base value stays below 256 and cannot collide with the
        /// shifted sub-kind bits.
        /// </summary>
        Trellis = 16,
        TrellisRowHeader = (1 << 8) | Trellis,
        TrellisColumnHeader = (2 << 8) | Trellis,
        TrellisRow = (3 << 8) | Trellis,
        TrellisColumn = (4 << 8) | Trellis,
        TrellisCell = (5 << 8) | Trellis,
        TrellisCorner = (6 << 8) | Trellis,
        OverlayItem = 17,
        TextOverlayItem = (1 << 8) | OverlayItem,
        RectangleOverlayItem = (2 << 8) | OverlayItem,
        EllipseOverlayItem = (3 << 8) | OverlayItem,
        ImageOverlayItem = (4 << 8) | OverlayItem,
        LineOverlayItem = (5 << 8) | OverlayItem,
        NeedleOverlayItem = (6 << 8) | OverlayItem,
        TrendLineOverlayItem = (7 << 8) | OverlayItem,
        ReferenceLineOverlayItem = (8 << 8) | OverlayItem,
        ErrorBarOverlayItem = (9 << 8) | OverlayItem,
        Overlay = 18,
        Node = 19,
        Flow = 20,
        DataScaleBar = 21,
        /// <summary>
        /// New sub-kinds of a base must use a shift count not yet taken for that base, or two
        /// members end up with the same value.
        /// </summary>
        DataScaleThumbHandler = (1 << 8) | DataScaleBar,
        DataScaleScaleHandler = (2 << 8) | DataScaleBar
    }

    /// <summary>
    /// Both, Plus and Minus.
    /// </summary>
    public enum ErrorBarDirection {
        Both,
        Plus,
        Minus
    }

    /// <summary>
    /// Member order sets each value.
    /// </summary>
    public enum ErrorBarErrorType {
        /// <summary>
        ///     转换为 ruby snake_case "standard_deviation", camelCase "standardDeviation", "StandardDeviation"
        ///     标准差
        /// </summary>
        StandardDeviation,

        /// <summary>
        ///     转换为 ruby snake_case "standard_error", camelCase "standardError", "StandardError"
        ///     标准误差
        /// </summary>
        StandardError,

        /// <summary>
        ///     转换为 ruby snake_case "percentage", camelCase "percentage", "Percentage"
        ///     百分比
        /// </summary>
        Percentage,

        /// <summary>
        ///     转换为 ruby snake_case "fixed", camelCase "fixed", "Fixed"
        ///     固定值
        /// </summary>
        Fixed,

        /// <summary>
        ///     转换为 ruby snake_case "custom", camelCase "custom", "Custom"
        ///     自定义
        /// </summary>
        Custom
    }

    /// <summary>
    /// Auto is 0, the default.
    /// </summary>
    public enum ErrorBarOrientation {
        Auto,
        Horizontal,
        Vertical
    }

    /// <summary>
    /// Bolder and Lighter are relative weights.
    /// </summary>
    public enum FontWeight {
        Normal,
        Bold,
        Bolder,
        Lighter
    }

    /// <summary>
    /// Default is 0.
    /// </summary>
    public enum FunnelType {
        Default,
        EqualBar,
        Bar
    }

    /// <summary>
    /// Auto is the last member, not the default 0.
    /// </summary>
    public enum BELROVANPosition {
        Outside,
        Inside,
        Auto
    }

    /// <summary>
    /// One member for each geoJSON geometry or feature type.
    /// </summary>
    public enum GeoType {
        /// <summary>
        /// geoJson point
        /// </summary>
        Point,
        /// <summary>
        /// geoJson multipoint
        /// </summary>
        MultiPoint,
        /// <summary>
        /// geoJson LineString
        /// </summary>
        LineString,
        /// <summary>
        /// geoJson MultiLineString
        /// </summary>
        MultiLineString,
        /// <summary>
        /// geoJson Polygon
        /// </summary>
        Polygon,
        /// <summary>
        /// geoJson MultiPolygon
        /// </summary>
        MultiPolygon,
        /// <summary>
        /// geoJson GeometryCollection
        /// </summary>
        GeometryCollection,
        /// <summary>
        /// geoJson Feature
        /// </summary>
        Feature,
        /// <summary>
        /// geoJson FeatureCollection
        /// </summary>
        FeatureCollection
    }

    /// <summary>
    /// FarthestSide and FarthestCorner apply only to radial gradients.
    /// </summary>
    public enum GradientExtentKeyword {

        /// <summary>
        /// 离给定中心最近的那条边停止。
        /// </summary>
        ClosestSide,

        /// <summary>
        /// 离给定中心最近的那个角停止。
        /// </summary>
        ClosestCorner,

        /// <summary>
        /// 以给定圆心为参考，到矩形中最远的边的距离，终止于该边。（只用于半径渐变radial-gradient）
        /// </summary>
        FarthestSide,

        /// <summary>
        /// 到矩形中最远角的距离终止。（只用于半径渐变radial-gradient）
        /// </summary>
        FarthestCorner
    }

    /// <summary>
    /// Default is 0.
    /// </summary>
    public enum GradientFillDirection {

        /// <summary>
        /// Radius of from point to plot.
        /// </summary>
        Default,

        /// <summary>
        /// Radius of gradient follows the direction of x.
        /// </summary>
        Radius,

        /// <summary>
        /// Radius of gradient follows the direction of y.
        /// </summary>
        InnerRadius
    }

    /// <summary>
    /// Center is 0.
    /// </summary>
    public enum GradientPositionKeyword {

        /// <summary>
        /// 位置中心.
        /// </summary>
        Center,

        /// <summary>
        /// to left 居左.
        /// </summary>
        Left,

        /// <summary>
        /// 居右.
        /// </summary>
        Right,

        /// <summary>
        /// 居上.
        /// </summary>
        Top,

        /// <summary>
        /// to bottom 居下.
        /// </summary>
        Bottom
    }

    /// <summary>
    /// All members sit above 0xFFFF, starting at 0x10000, which keeps them apart from small numbers
    /// such as angle values that a stored value might also hold.
    /// </summary>
    public enum GradientSideOrCorner : int {

        /// <summary>
        /// 从右到左
        /// </summary>
        ToLeft = 0x10000,

        /// <summary>
        /// 从左到右
        /// </summary>
        ToRight = 0x10001,

        /// <summary>
        /// 从下到上（垂直）
        /// </summary>
        ToTop = 0x10002,

        /// <summary>
        /// 从上到下（垂直）
        /// </summary>
        ToBottom = 0x10003,

        /// <summary>
        /// 从右下角到左上角
        /// </summary>
        ToLeftTop = 0x10004,

        /// <summary>
        /// 从左下角到右上角
        /// </summary>
        ToRightTop = 0x10005,

        /// <summary>
        /// 从右上角到左下角
        /// </summary>
        ToLeftBottom = 0x10006,

        /// <summary>
        /// 从左上角到右下角
        /// </summary>
        ToRightBottom = 0x10007
    }

    /// <summary>
    /// ObjectBoundingBox is 0.
    /// </summary>
    public enum GradientUnits {

        /// <summary>
        /// 渐变模式相对于自身边界, 因此不同的形状会显示出不同的形状。
        /// </summary>
        ObjectBoundingBox,

        /// <summary>
        /// 渐变模式相对于父系的坐标系统（图片宽度），因此相同的形状会显示出不同的形状。
        /// </summary>
        UserSpaceOnUse
    }

    /// <summary>
    /// Cluster is 0.
    /// </summary>
    public enum Group {
        Cluster,
        Stack,
        Mirror
    }

    /// <summary>
    /// Left is 0.
    /// </summary>
    public enum HAlign {
        Left,
        Center,
        Right
    }

    /// <summary>
    /// Auto is the only member.
    /// </summary>
    public enum HeaderFooterWidthOptionType {
        Auto,
    }
}
