/*
 * Round-trips and checks 004_Message messages using the single TODX that TGameODX builds lazily
 * under a lock. The packet test wraps a free-data message in a query list, serializes it with the
 * fast binary serializer, compresses it, then decompresses and deserializes it and compares the
 * result as a clone. The constraint tests start from FreeData, which passes the check, and change
 * one field at a time. The last test checks that two queued achievement values merge the same way
 * in either order.
 */
using Common.Compress;
using Common.Generic;
using Common.ODX;
using Common.Server;
using Message.User;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The messages of 004_Message as the loader sends them: registered on one TODX, serialized,
    /// compressed and read back, and checked against their mandatory fields.
    /// </summary>
    public class MessageTests
    {
        /// <summary>
        /// Guards the assignment of m_ODX; TGameODX.Get takes its own lock too, so every caller
        /// receives the same instance.
        /// </summary>
        private static readonly object m_Lock = new object();
        private static TODX m_ODX;

        /// <summary>
        /// One TODX with Common's and Message's types, as SPageStart registers them.
        /// </summary>
        private static TODX ODX()
        {
            lock (m_Lock)
            {
                m_ODX = TGameODX.Get();
                return m_ODX;
            }
        }

        /// <summary>
        /// Fills every field the constraint check requires, so a test that blanks one field
        /// isolates the failure to that field.
        /// </summary>
        private static TMessageFreeData FreeData()
        {
            TMessageFreeData messageFreeData = new TMessageFreeData();
            messageFreeData.UniqueKey = "device-42";
            messageFreeData.DeviceType = "Phone";
            messageFreeData.IdCampaign = 2;
            messageFreeData.System = "Android";
            messageFreeData.FreeData = new TList<TMsgStructKeyValue>();
            messageFreeData.FreeData.Add(new TMsgStructKeyValue("OS", "Android 4.4"));
            messageFreeData.FreeData.Add(new TMsgStructKeyValue("SysMem", "1024"));
            return messageFreeData;
        }

        /// <summary>
        /// Looks up the type data registered for the message's runtime type and runs its constraint
        /// check, passing the three nulls as they stand; on failure, error holds the text that
        /// names the offending field.
        /// </summary>
        private static bool Check(TODX odx, TSuper message, out string error)
        {
            return odx.GetTypeData(message.GetType()).CheckConstraintIsOk(message, null, null, null, out error);
        }

        [Fact]
        public void PaquetOfFreeDataGoesThroughSerializerAndCompressorAndReadsBackEqual()
        {
            TODX odx = ODX();
            TQueryMessage queryMessage = new TQueryMessage();
            queryMessage.Message = FreeData();
            TPaquetQueryList querylist = new TPaquetQueryList();
            querylist.PaquetCookie = 7;
            querylist.UserAuth = new TMsgStructUserAuth(23, "auth");
            querylist.List = new TList<TQuery>();
            querylist.List.Add(queryMessage);

            // Writing is fast binary followed by compression; reading reverses the steps,
            // decompressing first and then deserializing.
            byte[] compressed = new TCompressor().Compress(odx.SerializeFastBinary(querylist));
            TList<TSuper> list = odx.DeserializeFastBinary(new TCompressor().DeCompress(compressed));

            // Deserializing yields a list of top-level objects; one packet in must give exactly
            // one back.
            Assert.Single(list);
            TPaquetQueryList back = Assert.IsType<TPaquetQueryList>(list[0]);
            // AreClones compares the whole graph, including the nested query and its key/value
            // list; the next line spot-checks one value by its key.
            Assert.True(odx.AreClones(querylist, back));
            TMessageFreeData freeData = Assert.IsType<TMessageFreeData>((back.List[0] as TQueryMessage).Message);
            Assert.Equal("Android 4.4", freeData.GetValueByKey_IFP("OS").Value);
        }

        [Fact]
        public void MandatoryFieldLeftEmptyIsReportedByConstraintCheck()
        {
            TODX odx = ODX();
            TMessageFreeData message = FreeData();
            string error;
            // The unchanged message must pass first, so the later failure comes only from nulling
            // UniqueKey.
            Assert.True(Check(odx, message, out error));

            message.UniqueKey = null;
            Assert.False(Check(odx, message, out error));
            Assert.Contains("UniqueKey", error);
        }

        [Fact]
        public void OptionalOrNullAuthorizedFieldsMayBeNull()
        {
            TODX odx = ODX();
            TMessageFreeData message = FreeData();
            // FreeData and URL are allowed to be null, and a freshly built
            // TMessageLinkUserToFacebook with its defaults passes as well.
            message.FreeData = null;
            message.URL = null;
            string error;
            Assert.True(Check(odx, message, out error));
            Assert.True(Check(odx, new TMessageLinkUserToFacebook(), out error));
        }

        [Theory]
        [InlineData("john", "john@example.com", true)]
        [InlineData("jo;hn", "john@example.com", false)]
        [InlineData("john", "not-an-email", false)]
        public void NewUserLoginAndEmailFollowTheirPatterns(string login, string email, bool isOk)
        {
            // The password is fixed so that only the login and email vary: a semicolon in the
            // login, or an email without an at-sign, makes the check fail.
            TMessageCreateNewUser message = new TMessageCreateNewUser();
            message.Login = login;
            message.PasswordSha256Base64 = "hash";
            message.Email = email;
            string error;
            Assert.Equal(isOk, Check(ODX(), message, out error));
        }

        [Fact]
        public void QueuedBestValuesOfOneAchievementMergeIntoTheLargerOne()
        {
            // Both messages share achievement 4, IsMax and a daily index of -1; merging keeps the
            // larger value in either order (9 with 3 gives 9, and 3 with 9 gives 9).
            TMessageSendAchievementValueAsync best = new TMessageSendAchievementValueAsync { IdAchievement = 4, IsMax = true, Value = 9, DailyIndiceOrMinusOne = -1 };
            TMessageSendAchievementValueAsync later = new TMessageSendAchievementValueAsync { IdAchievement = 4, IsMax = true, Value = 3, DailyIndiceOrMinusOne = -1 };
            Common.Protocol.TMessage merged;
            Assert.True(best.CanBeMergedWith(later, out merged));
            Assert.Equal(9, Assert.IsType<TMessageSendAchievementValueAsync>(merged).Value);
            Assert.True(later.CanBeMergedWith(best, out merged));
            Assert.Equal(9, Assert.IsType<TMessageSendAchievementValueAsync>(merged).Value);
        }
    }
}
