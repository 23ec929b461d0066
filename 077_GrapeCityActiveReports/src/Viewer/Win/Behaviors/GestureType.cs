namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
  /// <summary>
  /// Begin is value 0, so an unset field reads as Begin, not Tap.
  /// </summary>
  internal enum GestureType
  {
    /// <summary>
    /// 标记手势的开始
    /// </summary>
    Begin,

    /// <summary>
    /// 标记手势的结束
    /// </summary>
    End,

    /// <summary>
    /// 平移
    /// </summary>
    Pan,

    /// <summary>
    /// 缩放 
    /// </summary>
    Zoom,

    /// <summary>
    /// 旋转
    /// </summary>
    Rotate,

    /// <summary>
    /// 双指同时使用了Tap动作,相比于Duo Tap，上面两个手指是同时按下的
    /// </summary>
    TwoFingerTap,

    /// <summary>
    /// 使用双指的tap动作，只不过上面的手指此刻没有出现 
    /// </summary>
    PressAndTap,

    /// <summary>
    /// Tap
    /// </summary>
    Tap
  }
}
