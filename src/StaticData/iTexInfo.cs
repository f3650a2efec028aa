/*
 * Plain record holding an index, name, width, height and cx, cy integers.
 */
namespace StaticData {
    public class iTexInfo {
        public int index;
        public int width;
        public int height;

        public int cx;
        public int cy;

        public string strName;

    }
}
