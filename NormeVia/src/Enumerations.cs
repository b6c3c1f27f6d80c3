using System.Windows.Forms;

namespace NormeVia
{
    /// <summary>
    /// 高级选择控件时, 这个变量会是ComplexSelection
    /// </summary>
    public enum WorkMode { SingleSelection, ComplexSelection};

    /// <summary>
    // 标明图形是在x轴还是在y轴上的值大于原点(X,Y)值就可以被伸缩，默认为伸缩任何方向
    /// </summary>
    public enum enmDraggingDirection { ddTopBottom = 0x01, ddLeftRight = 0x02, ddAlways = 0x03, ddNone = 0x04 };
    /// <summary>
    // 标明图形填充的式样
    /// </summary>
    public enum enmFillMode { fmPoint = 0x01, fmWire = 0x02, fmSolid = 0x04, fmTexture = 0x08 };
    /// <summary>
    // 表示横向的对齐方式
    /// </summary>
    public enum enmHorizAlign { haLeft = 0x01, haCenter = 0x02, haRight = 0x03 };
    /// <summary>
    // 表示纵向对方方式
    /// </summary>
    public enum enmVertAlign { vaTop = 0x01, vaCenter = 0x02, vaBottom = 0x03 };
}
