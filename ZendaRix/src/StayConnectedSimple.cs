/*
 * Serializable pair of an extranet code and a password, with no behaviour.
 */
using System;

namespace ZendaRix
{
    [Serializable]
    public class StayConnectedSimple
    {
        public string CodeExtranet { get; set; }

        public string Pwd { get; set; }
    }
}
