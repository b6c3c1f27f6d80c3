/*
 * Plain record with public fields describing one named section: byte and buffer counts, two
 * indices, and optional mask and result byte arrays.
 */
using System.Windows.Forms;
using System.Xml.Serialization;

namespace NormeVia.MemMapMaker
{
    public class SECTIONSTRUCT
    {
        public string RegName;
        public int BytesQuantity;
        public int BuffQuantity;
        public int RegIndex = -1;
        public int InsertIndex = 1;
        public byte[] AndMaskBytes = null;
        public byte[] ResultBytes = null;
    }
}
