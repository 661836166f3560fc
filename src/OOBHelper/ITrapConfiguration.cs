/*
 * Contract for configuring a trap destination over an existing WS-Management session.
 */
using System;

namespace OOBHelper
{
    public interface ITrapConfiguration
    {
        String ConfigureTrapDestination(WSManAutomation.IWSManSession session, String MSIPlist, String MSFQDN);
    }
}
