/*
 * Builds the dependency records for an FX command and defines the message that creates a new FX
 * with them. The helper asks the command's type data for its dependency id lists, gathers three of
 * them into sets, and emits one record per id, each tagged with the FX's IdVer.
 */
using Common.CommandBase;
using Common.Generic;
using Common.ODX;
using Common.Protocol;

namespace Message.FX
{
    //[[{{{ THelpers
    public class THelperFXDepends
    {
        /// <summary>
        /// Records come out in groups: the animation set first with the id as the third argument,
        /// then the image set with it as the second, then the FX set with it as the fourth, the
        /// others staying 0. An animation 7 and an image 3 for FX 40 give (40, 0, 7, 0) and (40, 3,
        /// 0, 0). Unlike TMessageGetUpdate, ids of 0 or below are not filtered out here, and the
        /// scenario, unit type, sound and misc lists are ignored.
        /// </summary>
        public static TList<TMsgStructFXDepend> GetDependencies(TCommand command, int idFXVer)
        {
            var animationsDependencies = new TSet<int>();
            var images = new TSet<int>();
            var fxs = new TSet<int>();

		                var typeData = TODX.GetSingleton().GetTypeData(command.GetType());
                		
		                TList<int> miscImagesVerDependencies;
		                TList<int> unitTypeVerDependencies;
		                TList<int> fxsVerDependencies;
		                TList<int> animationsVerDependencies;
		                TList<int> imagesVerDependencies;
		                TList<int> soundsVerDependencies;
		                TList<int> scenariosVerDependencies;
                    		
		                typeData.GetDependencies(command,
			                out scenariosVerDependencies,
			                out unitTypeVerDependencies,
			                out soundsVerDependencies,
			                out imagesVerDependencies,
			                out animationsVerDependencies,
			                out fxsVerDependencies,
			                out miscImagesVerDependencies);

		                foreach (var imageVer in imagesVerDependencies)
		                    images.Add(imageVer);
		                foreach (var animationVer in animationsVerDependencies)
		                    animationsDependencies.Add(animationVer);
		                foreach (var fxVer in fxsVerDependencies)
		                    fxs.Add(fxVer);

                    
			    var resultList = new TList<TMsgStructFXDepend>();
			    foreach (var animation in animationsDependencies)
				    resultList.Add(new TMsgStructFXDepend( idFXVer, 0, animation, 0));
			    foreach (var image in images)
				    resultList.Add(new TMsgStructFXDepend( idFXVer, image, 0, 0));
			    foreach (var fx in fxs)
				    resultList.Add(new TMsgStructFXDepend( idFXVer, 0, 0, fx));
                
                return resultList;
        }
    }

    //}}}

    public class TMessageCreateNewFX : TMessage
    {
        [ODX] public string Name;
        [ODX] public string KeyWords;
        [ODX] public TList<TMsgStructFXDepend> Depends;
        [ODX] public byte[] SerializedFXAsODX;
        [ODX] public TSaveTimeInterval TimeInterval;

        public TMessageCreateNewFX()
        {
        }

        /// <summary>
        /// Fills only the name, the keywords and the dependency records; SerializedFXAsODX and
        /// TimeInterval are left at their defaults for the caller to set.
        /// </summary>
        public TMessageCreateNewFX(string name, string keyWords, TList<TMsgStructFXDepend> depends)
            : this()
        {
            Name = name;
            KeyWords = keyWords;
            Depends = depends;
        }
    }
}
