/*
 * Keeps one lazily created model whose rootObject starts as an empty RootObject; GetInstance hands
 * every caller the same instance, so fields set through it are seen by later callers.
 */
namespace BmsApplication.Model
{
    public class BmsSc1363Model
    {
        public class RootObject
        {
            public bool Result { get; set; }
            public string Cid2 { get; set; }
            public string protocolVersion { get; set; }
            public string serialStatus { get; set; }
            public string config { get; set; }
        }

        // 单例模式
        private static volatile BmsSc1363Model _bmsSc1363Model;
        private static readonly object Locker = new object();

        public static BmsSc1363Model GetInstance()
        {
            if (_bmsSc1363Model == null)
            {
                lock (Locker)
                {
                    // Checked again under Locker so two threads that both passed the outer null
                    // check still create only one instance.
                    if (_bmsSc1363Model == null)
                    {
                        _bmsSc1363Model = new BmsSc1363Model();
                    }
                }
            }

            return _bmsSc1363Model;
        }

        public BmsSc1363Model()
        {
            rootObject = new RootObject();
        }

        public RootObject rootObject { get; set; }
    }
}
