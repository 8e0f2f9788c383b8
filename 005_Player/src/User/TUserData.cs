using System.Threading;
using Common.Generic;
using Common.Protocol;
using Common.World;
using Message.Ressource;
using Message.User;

namespace Player.User
{
    public class TUserData : TSuper, IOnMessageReceived
    {
        int m_Diamond;
        Timer m_Timer;
        public TUserData()
        {
        }
        /// <summary>
        /// Nombre de diamants de l'utilisateur fourni par le serveur.
        /// </summary>
        public int Diamond
        {
            get
            {
                return m_Diamond;
            }
        }
        /// <summary>
        /// On envoi une demande de récupération du diamond
        /// </summary>
        public void ReLoadDiamond()
        {
            // Si l'utilisateur est anonyme, on fait rien
            if(TStorageSingleton.GetSingleton().UserAuth.UserId == TUserConst.AnonymousUser)
            {
                m_Diamond = 0;
            }
            else
            {
                TMessageGetUserDiamond messageGetUserCredit = new TMessageGetUserDiamond();
                messageGetUserCredit.UserId = TStorageSingleton.GetSingleton().UserAuth.UserId;
                messageGetUserCredit.IdCampaign = TStorageSingleton.GetSingleton().IdCampaign;
                TStorageSingleton.GetSingleton().SendDataAsync(this, messageGetUserCredit);
            }
            // Demande tous les 5S
            if (m_Timer == null)
            {
                // The timer is created only if none exists, so repeated calls never stack timers.
                m_Timer = new Timer(OnTimer, null, 5000, 5000);
            }
        }
        void OnTimer(object state)
        {
            // ReLoadDiamond runs while m_Timer is still set, so no new timer is created here; the
            // timer keeps running and asks again 5 s later.
            ReLoadDiamond();
        }

        public void OnMessageReceived(TMessage message)
        {
            if (message is TMessageGetUserDiamond)
            {
                // Only diamond replies are handled; any other message is ignored.
                m_Diamond = (message as TMessageGetUserDiamond).Diamond;
            }
        }
    }
}
