/*
 * Reads the bundled datapack assets one per call. The first call only copies the list from
 * TLoaderSingleton. Each later call decompresses and deserializes the last remaining asset and
 * hands it to the resource loader, and the step finishes when none are left.
 */
using Common.Base;
using Common.Compress;
using Common.Generic;
using Common.Helper;
using Common.Interface;
using Common.ODX;
using Message.DataPack;

namespace Loader
{
    public class TLoadStepLoadDatapack : TLoadStep
    {
        private TList<UnityEngine.TextAsset> m_ListToOpen;

        public TLoadStepLoadDatapack()
        {
            m_ListToOpen = new TList<UnityEngine.TextAsset>();
        }

        protected override bool Load(bool isFirstCall, ILog logger, out string error)
        {
            error = null;
            if (isFirstCall)
            {
                m_ListToOpen.AddRange(TLoaderSingleton.TextAssetCommonList);
                return false;
            }
            if (m_ListToOpen.Count > 0)
            {
                // Assets are taken from the end, so they load in reverse list order.
                var item = m_ListToOpen.RemoveLastAndReturnIt();
                TCompressor compressor = new TCompressor();
                byte[] decompressedData = compressor.DeCompress(item.bytes);
                TCompressor.ClearCompressorBuffers();
                TDataPack dataPack = THelperSerialize.DeserializeVerboseBinary<TDataPack>(decompressedData);
                // The source asset, compressor buffers and serializer cache are released as soon
                // as the dataPack exists, and a full collection runs after loading, so memory is
                // freed between assets.
                UnityEngine.Resources.UnloadAsset(item);
                TODXVerboseSerializer.ClearCache();
                logger.Log(-1, () => { return "Load Datapack " + item.name; });
                for (int indiceLoad = 0; indiceLoad < 5; indiceLoad++)
                {
                    TLoaderSingleton.GetSingleton().RessourceLoader.LoadDataPack(dataPack, null, TLoaderSingleton.GetSingleton().RessourceLoader, indiceLoad * 20, 20);
                }
                System.GC.Collect(); 
                return false;
                
            }
            return true;
        }
    }
}
