/*
 * Describes one unit template by id, name, category, class name and graphic class name. It is the
 * element type of TMessageGetUnitTemplateList and travels inside the unit type create and get
 * messages.
 */
using Common.ODX;
using Common.Base;


namespace Message.Unit {
	public class TMsgStructUnitTemplate : TSuper {
		[ODXAttribute]
		public int Id;
		
		[ODXAttribute]
		public string Name;
		
		[ODXAttribute]
		public string ClassName;
		
		[ODXAttribute]
		public string GraphicClassName;
		
		[ODXAttribute()]
		public string Category;
		
		public TMsgStructUnitTemplate() {}
		
		public TMsgStructUnitTemplate(int id, string name, string className, string graphicClassName, string category) {
			Id = id;
			Name = name;
			ClassName = className;
			GraphicClassName = graphicClassName;
			Category = category;
		}
	}
}
