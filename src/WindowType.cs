public enum WindowType
{
    /// <summary>
    /// Error value, below every valid layout.
    /// </summary>
    ERR = -0x01,
    /// <summary>
    /// Layout numbers are names, not values: TWO is 0, THREE 1, FIVE 2.
    /// </summary>
    TWO = 0x00,
    THREE = 0x01,
    FIVE = 0x02,
}

public enum APPState
{
    MIN = 0,    //最小化
    NORMAL = 1, //正常状态
    DROP_IN = 2,    //被拖动进来
    MOVE = 3,   //本身被移动
    CLOSE = 4,   //自身关闭
}
