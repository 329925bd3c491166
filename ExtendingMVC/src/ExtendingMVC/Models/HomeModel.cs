using System.Collections.Generic;

namespace ExtendingMVC.Models {
    public class HomeModel {
        public string Title { get; set; }
        public List<string> Collection { get; set; }
    }
}
