/*
 * Static shop entry data; Cost starts at zero.
 */
namespace StaticData {
    public class iShop {
        public int		Index;
		public AntiHackInt Cost;
        public string   Name;
        public string   Desc;

		public iShop() {
			Cost = new AntiHackInt(0);
		}

	}
}
