/*
 * Configures a trap destination address on a remote device over a WS-Management session.
 * ConfigureTrapDestination enumerates two attribute classes into instance fields and picks one
 * usable address from a comma-separated list. It returns early if a destination slot already holds
 * that address. Otherwise it chooses a slot whose current value equals its default, writes the
 * address with ApplyAttributes, sets that slot's State attribute to Enabled, and polls any job the
 * device starts. The chosen slot's group ID, name and read-only flag pass between methods only
 * through fields, so enumeration must come before the slot checks and the checks before the
 * update.
 */
using System;
using System.Collections;
using System.Xml;
using System.Threading;
using System.Linq;
using WSManAutomation;
using System.ComponentModel;
using System.EnterpriseServices;
using System.Runtime.InteropServices;
using System.IO;



namespace OOBHelper
{
    /// <summary>
    /// Derives from ServicedComponent, so instances can be hosted by COM+ through
    /// System.EnterpriseServices. Every step of a configuration reads or writes the instance fields
    /// below, so concurrent calls on one instance would share them.
    /// </summary>
    public class TrapConfiguration : ServicedComponent, ITrapConfiguration, IDisposable
    {
        /// <summary>
        /// Filled by GetResponseItems with up to eight string attributes named DestIPv4Addr or
        /// DestIPv6Addr, and cut to the number found.
        /// </summary>
        XmlDocument[] Wave1Attributes;
        /// <summary>
        /// Filled by GetResponseItems with up to eight string attributes named Destination, and cut
        /// to the number found.
        /// </summary>
        XmlDocument[] Wave3Attributes;
        /// <summary>
        /// Holds the enumeration items whose AttributeName is State, packed at the start, with
        /// trailing entries left null. PopulateArrayForIdracSlotState fills it and
        /// GetIDracSlotStateObject searches it.
        /// </summary>
        private XmlDocument[] idracSlotStateArray;
        /// <summary>
        /// Set to true by GetResponseItems when any Destination attribute is found. It selects the
        /// Destination path in ConfigureTrapDestination, which is tried before the isWave1 path.
        /// </summary>
        private bool isWave3;
        /// <summary>
        /// Set to true by GetResponseItems when any DestIPv4Addr or DestIPv6Addr attribute is
        /// found.
        /// </summary>
        private bool isWave1;
        /// <summary>
        /// Group ID of the free slot chosen by a free-slot check. It is cleared at the start of
        /// ConfigureTrapDestination and written only when a check succeeds, so null afterwards
        /// means no slot was chosen. It prefixes the attribute name in the write request and the
        /// State lookup.
        /// </summary>
        private string SlotGroupID;
        /// <summary>
        /// AttributeName is the chosen slot's attribute name, sent as GroupID#Name in the write
        /// request. IpV4Address and IpV6Address hold the first usable address of each family, or
        /// null.
        /// </summary>
        private string AttributeName, IpV4Address, IpV6Address;
        /// <summary>
        /// IsReadOnly text of the chosen slot, kept as a string. UpdateTrapDestination refuses to
        /// write only when it is exactly the lowercase text true.
        /// </summary>
        private string isReadOnly;
        /// <summary>
        /// Name and group ID of the chosen slot's State attribute. GetIDracSlotStateObject sets
        /// them and the enable request is built from them.
        /// </summary>
        string attrName, attrGroupID;
        /// <summary>
        /// Returns "AlreadyConfigured", "NoFreeSlotAvailable", "EnumerationFailure", or whatever
        /// UpdateTrapDestination returns. When Destination attributes exist and MSFQDN is
        /// non-empty, only the FQDN is configured. Otherwise an IPv4 address is tried before an
        /// IPv6 one.
        /// </summary>
        public string ConfigureTrapDestination(IWSManSession session, string MSIPlist, string MSFQDN)
        {
            // Both enumerations run before either status is checked. A null status (the enumerator
            // was null) or an error text fails the test below just as an exception would.
            string status = EnumerateIdracString("DCIM_iDRACCardString",session);
            string profileStatus = EnumerateIdracCardEnumerationProfile("DCIM_iDRACCardEnumeration", session);
            // Cleared so that the null tests below reflect only the slot search made in this call,
            // not a slot chosen by an earlier call.
            this.SlotGroupID = null;

            if(status == "success" && profileStatus =="success")
            {
                // Sets IpV4Address and IpV6Address. A null MSIPlist makes Split throw
                // NullReferenceException, which this method does not catch.
                AddressToConfigure(MSIPlist);
                // When both attribute kinds were found, only the Destination attributes are used.
                if (this.isWave3)
                {
                    if (MSFQDN != "")
                    {
                        // An exact text match in any Destination slot's CurrentValue means nothing
                        // needs writing.
                        if (CheckingForMSIPinWave3(MSFQDN))
                        {
                            return "AlreadyConfigured";
                        }
                        else if (CheckForWave3FreeSlot())
                        {
                            return UpdateTrapDestination(MSFQDN,session);
                        }
                        else
                        {
                            return "NoFreeSlotAvailable";
                        }
                    }
                    else
                    {
                        // Both families are checked for an existing match before any write. An
                        // IPv6 address already present therefore also stops the IPv4 write.
                        if((IpV4Address != null && CheckingForMSIPinWave3(IpV4Address)) || (IpV6Address !=null && CheckingForMSIPinWave3(IpV6Address)))
                        {
                            return "AlreadyConfigured";
                        }
                        else if(IpV4Address!=null && CheckForWave3FreeSlot()) 
                        {
                            return UpdateTrapDestination(IpV4Address,session);
                        }
                        else if(IpV6Address !=null && CheckForWave3FreeSlot())
                        {
                            return UpdateTrapDestination(IpV6Address, session);
                        }
                        else if(this.SlotGroupID==null)
                        {
                            return "NoFreeSlotAvailable";
                        }
                    }
               }
               else if(this.isWave1)
               {                              
                    if((IpV4Address != null && CheckingForMSIPinWave1(IpV4Address)) || (IpV6Address !=null && CheckingForMSIPinWave1(IpV6Address)))
                    {
                            return "AlreadyConfigured";
                    }                           
                    else if(IpV4Address!=null && CheckForWave1FreeSlot(IpV4Address)) 
                    {
                            return UpdateTrapDestination(IpV4Address,session);
                    }
                    else if(IpV6Address !=null && CheckForWave1FreeSlot(IpV6Address))
                    {
                            return UpdateTrapDestination(IpV6Address, session);
                    }
                    else if(this.SlotGroupID==null)
                     {
                            return "NoFreeSlotAvailable";
                        }
                }
            }                                                       
            // Reached when either enumeration did not report "success" or neither kind of
            // destination attribute was found. The detailed error text from the enumeration is not
            // passed on.
            return "EnumerationFailure";
        }
        private void AddressToConfigure(string MSIPlist)
        {
            int ArrayIndex4 = 0, ArrayIndex6=0;
            bool IPv4 = false, IPv6 = false;
            string[] Addresslist = MSIPlist.Split(',');
            string[] IPV4 = new string[4];
            string[] IPV6 = new string[5];
            foreach (string address in Addresslist)
            {
                // Skips IPv4 link-local (169.254), IPv4 loopback (127.) and IPv6 link-local (fe80)
                // entries by their leading text.
                if(address.StartsWith("169.254") || address.StartsWith("127.") || address.StartsWith("fe80"))
                {
                    continue;
                }
                // Any colon marks the entry as IPv6, and everything else counts as IPv4.
                if(address.Contains(":"))
                {
                    IPv6 = true;
                    // Addresses beyond the array sizes are dropped. Only index 0 of each array is
                    // used afterwards, so extra entries only fill the arrays.
                    if (ArrayIndex6 < IPV6.Length)
                        IPV6[ArrayIndex6++] = address;
                }
                else
                {
                    IPv4 = true;
                    if (ArrayIndex4 < IPV4.Length)
                        IPV4[ArrayIndex4++] = address;
                }
            }
            // If no address of a family is found, its field is null.
            IpV4Address = IpV6Address = null;
            if(IPv4)
            {
                IpV4Address = IPV4[0];
            }
            if(IPv6)
            {
                IpV6Address = IPV6[0];
            }

        }
        /// <summary>
        /// Enumerates "cimv2/" plus the class name and collects its State attributes. Returns
        /// "success", the error text when enumeration or parsing throws, or null when Enumerate
        /// returns null.
        /// </summary>
        public string EnumerateIdracCardEnumerationProfile(string profilename, IWSManSession session)
        {
            string status = null;
            try
            {
                // Passes an empty filter and dialect with flags 0, so every instance of the class
                // is enumerated.
                IWSManEnumerator COMContent = (IWSManEnumerator)session.Enumerate("cimv2/" + profilename, "", "", 0);
                if (COMContent != null)
                {
                    PopulateArrayForIdracSlotState(COMContent);
                    status = "success";
                }
            }
            catch (COMException)
            {
                status = "Service named " + profilename + "is unable to connect to the Destination machine. Please check the requested service is running in Destination machine";
            }
            catch (TimeoutException)
            {
                status = "Service named " + profilename +"is unable to connectPlease check whetther particular device is available in Destination machine";
            }
            catch (Exception e)
            {
                status = e.Message;
            }
            return status;
        }

        /// <summary>
        /// Reads every item from the enumerator, then keeps only the items whose AttributeName
        /// child is exactly State. A malformed item makes LoadXml throw XmlException, which the
        /// calling enumeration method turns into its status text.
        /// </summary>
        public void PopulateArrayForIdracSlotState(IWSManEnumerator COMContent)
        {
            ArrayList tmp = new ArrayList();
            int index = 0;

            if (COMContent != null)
            {
                // The loop consumes the enumerator, so the same enumerator can't be read a second
                // time.
                while (!COMContent.AtEndOfStream)
                {
                    XmlDocument doc = new XmlDocument();
                    if (doc != null)
                    {
                        // ReadItem returns one item as XML text, and each item becomes its own
                        // document.
                        doc.LoadXml(COMContent.ReadItem());
                        tmp.Add(doc);
                    }
                }
                // The array is sized to all items, not to the State items. Example: 10 items with
                // 3 State attributes give length 10, with entries 0 to 2 filled and 3 to 9 null.
                idracSlotStateArray = new XmlDocument[tmp.Count];
                if (tmp.Count > 0)
                {
                    foreach (XmlDocument response in tmp)
                    {
                        if (response != null)
                        {
                            // Each item's properties are the direct children of its root element.
                            // Only those children are searched, not deeper nodes.
                            XmlNodeList xmlNodeList = response.FirstChild.ChildNodes;
                            foreach (XmlNode node in xmlNodeList)
                            {
                                if (node.LocalName == "AttributeName" && (node.InnerText == "State"))
                                {
                                    idracSlotStateArray[index] = response;
                                    index++;
                                }                                                                                             
                            }
                        }
                    }
                }
            }
        }
       /// <summary>
       /// Finds the last State attribute whose InstanceID contains id. It copies that attribute's
       /// AttributeName into attrName and its GroupID into attrGroupID. If nothing matches, it
       /// returns false.
       /// </summary>
       public  bool GetIDracSlotStateObject(string id)
        {
            XmlDocument slotStateDocument = null;
            bool found = false;
            bool nameFound = false;
            bool groupFound = false;

            // Every entry is scanned without a break, so when several InstanceIDs contain id, the
            // last one wins. The null tail is skipped. The array must already be filled, or
            // foreach throws on null.
            foreach (XmlDocument response in idracSlotStateArray)
            {
                if (response != null)
                {
                    XmlNodeList xmlNodeList = response.FirstChild.ChildNodes;
                    foreach (XmlNode node in xmlNodeList)
                    {
                        // Substring match on the prefix built in UpdateTrapDestination. That
                        // prefix ends in '#', which keeps a group ID such as G.1 from also
                        // matching G.10.
                        if (node.LocalName == "InstanceID" && node.InnerText.Contains(id))
                        {
                            slotStateDocument = response;
                            found = true;
                        }                  
                    }
                }
            }
            if (!found)
                return false;
            // Copies the matched document's AttributeName and GroupID into fields. A missing node
            // leaves that field's earlier value in place, but the method then returns false.
            XmlNodeList stateNodeList = slotStateDocument.FirstChild.ChildNodes;
            foreach (XmlNode node in stateNodeList)
            {
                if (node.LocalName == "AttributeName")
                {
                    attrName = node.InnerText;
                    nameFound = true;
                }
                if (node.LocalName == "GroupID")
                {
                    attrGroupID = node.InnerText;
                    groupFound = true;
                }               
            }
            // True only when a document matched and both values were read from it.
            if (found == true)
            {
                if(nameFound == true)
                {
                    if(groupFound == true)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Works like EnumerateIdracCardEnumerationProfile, but hands the enumerator to
        /// GetResponseItems to collect the destination attributes and set the isWave flags.
        /// </summary>
        public string EnumerateIdracString(string profilename,IWSManSession session)
        {    
            string status = null;
            try
            {
                IWSManEnumerator COMContent = (IWSManEnumerator)session.Enumerate("cimv2/" + profilename, "", "", 0);
                if (COMContent != null)
                {
                    GetResponseItems(COMContent);
                    status = "success";
                }                
            }
            catch (COMException)
            {
                status = "Service named " + profilename + "is unable to connect to the Destination machine. Please check the requested service is running in Destination machine";
            }
            catch (TimeoutException)
            {
                status = "Service named " + profilename +"is unable to connectPlease check whetther particular device is available in Destination machine";
            }
            catch (Exception e)
            {
                status = e.Message;
            }
            return status;
        }        
        /// <summary>
        /// Reads every item and sorts destination attributes by AttributeName. Destination items go
        /// to Wave3Attributes and set isWave3. DestIPv4Addr and DestIPv6Addr items go to
        /// Wave1Attributes and set isWave1. When COMContent is null, the arrays and flags are left
        /// as they were.
        /// </summary>
        public   void GetResponseItems(IWSManEnumerator COMContent)
        {
            ArrayList tmp = new ArrayList();
            int wave1Index = 0;
            int wave3Index = 0;

            if (COMContent != null)
            {
                while (!COMContent.AtEndOfStream)
                {
                    XmlDocument doc = new XmlDocument();
                    if (doc != null)
                    {
                        doc.LoadXml(COMContent.ReadItem());
                        tmp.Add(doc);
                    }
                }
                // Eight entries each, cut to the number found below. A ninth matching attribute
                // throws IndexOutOfRangeException, which the caller reports as the exception message.
                Wave1Attributes = new XmlDocument[8];
                Wave3Attributes = new XmlDocument[8];
                if (tmp.Count > 0)
                {
                  foreach (XmlDocument response in tmp)
                  {
                       if (response != null)
                       {
                           XmlNodeList xmlNodeList = response.FirstChild.ChildNodes;
                           foreach (XmlNode node in xmlNodeList)
                           {
                               // Each item is placed by the text of its AttributeName child. Items
                               // with any other attribute name are ignored.
                               if ((node.LocalName == "AttributeName"))
                               {
                              
                                   if (node.InnerText == "Destination")
                                   {
                                       isWave3 = true;
                                       Wave3Attributes[wave3Index++] = response;
                                       
								   }
                                   else if(node.InnerText == "DestIPv6Addr"|| node.InnerText == "DestIPv4Addr")
                                   {
                                       isWave1 = true;
                                       Wave1Attributes[wave1Index++] = response;
                                   }
                               }

                            }
                        }
                    }
                }
                // Trims the unused null entries, so the check methods can dereference every
                // element without a null test. Example: 3 Destination items leave Wave3Attributes
                // with length 3.
                Array.Resize(ref Wave1Attributes, wave1Index);
                Array.Resize(ref Wave3Attributes, wave3Index);
            }            
        }

        /// <summary>
        /// True when any DestIPv4Addr or DestIPv6Addr slot's CurrentValue equals the address
        /// exactly as text, whatever the slot's family. Wave1Attributes must already have been
        /// filled by GetResponseItems.
        /// </summary>
        private bool CheckingForMSIPinWave1(string MSIPAddress)
        {
            foreach (XmlDocument response in Wave1Attributes)
            {                
                XmlNodeList xmlNodeList = response.FirstChild.ChildNodes;
                foreach (XmlNode node in xmlNodeList)
                {                        
                    if (node.LocalName == "CurrentValue" && node.InnerText == MSIPAddress)
                    {
                         return true; 
                    }                      
                }                
            }
            return false;
        }
        /// <summary>
        /// Same exact-text match over the Destination slots. An FQDN and an address are compared
        /// the same way.
        /// </summary>
        private bool CheckingForMSIPinWave3(string MSIPAddress)
        {
            foreach (XmlDocument response in Wave3Attributes)
            {
                XmlNodeList xmlNodeList = response.FirstChild.ChildNodes;
                foreach (XmlNode node in xmlNodeList)
                {
                    if (node.LocalName == "CurrentValue" && node.InnerText == MSIPAddress)
                    {
                        return true;
                    }                                      
                }
            }
            return false;
        }
        /// <summary>
        /// Looks for a slot of the address's family whose CurrentValue equals its DefaultValue. On
        /// the first such document it records IsReadOnly, AttributeName and GroupID in fields for
        /// UpdateTrapDestination. Slots of the other family are not judged.
        /// </summary>
        private bool CheckForWave1FreeSlot(string MSIPaddress)
        {
            string isReadOnly = null;
            string slotGroupID = null;            
            string DefaultValue = null, CurrentValue = null;
            string AttributeNameTemp = null;
            string IPtype = null;
            // Family is decided as in AddressToConfigure, by the presence of a colon.
            if(MSIPaddress.Contains(':'))
            {
                IPtype = "IPV6";
            }
            else
            {
                IPtype = "IPV4";
            }
            foreach (XmlDocument response in Wave1Attributes)
            {
                XmlNodeList xmlNodeList = response.FirstChild.ChildNodes;
                foreach (XmlNode node in xmlNodeList)
                {
                    // Only the first AttributeName node is read, because the break ends the scan
                    // there.
                    if (node.LocalName == "AttributeName")
                    {
                        AttributeNameTemp = node.InnerText;
                        break;
                    }
                }
                if (IPtype == "IPV4")
                {
                    if (AttributeNameTemp == "DestIPv4Addr")
                    {
                        foreach (XmlNode node in xmlNodeList)
                        {
                            if (node.LocalName == "CurrentValue")
                            {
                                CurrentValue = node.InnerText;
                            }
                            else if (node.LocalName == "IsReadOnly")
                            {
                                isReadOnly = node.InnerText;
                            }
                            else if (node.LocalName == "DefaultValue")
                            {
                                DefaultValue = node.InnerText;
                            }
                            else if (node.LocalName == "GroupID")
                            {
                                slotGroupID = node.InnerText;
                            }
                        }
                    }
                }
                else if (AttributeNameTemp == "DestIPv6Addr")
                {
                    // Reached only for an IPv6 address, because this branch is the else of the
                    // IPV4 test above and also needs a DestIPv6Addr name.
                    foreach (XmlNode node in xmlNodeList)
                    {
                        if (node.LocalName == "IsReadOnly")
                        {
                            isReadOnly = node.InnerText;
                        }
                        else if (node.LocalName == "CurrentValue")
                        {
                            CurrentValue = node.InnerText;
                        }
                        else if (node.LocalName == "DefaultValue")
                        {
                            DefaultValue = node.InnerText;
                        }
                        else if (node.LocalName == "GroupID")
                        {
                            slotGroupID = node.InnerText;
                        }
                    }
                }
                // A slot counts as free when both values were read and are equal, meaning it still
                // holds its default.
                if (CurrentValue != null && DefaultValue != null)
                {
                    if (CurrentValue == DefaultValue)
                    {                                          
                            // The chosen slot is recorded only on success, so a failed search
                            // leaves SlotGroupID null for the tests in ConfigureTrapDestination.
                            this.isReadOnly = isReadOnly;                        
                            AttributeName = AttributeNameTemp;
                            this.SlotGroupID = slotGroupID;                            
                            return true;
                    }
                }
           }
            return false;
       }
        /// <summary>
        /// Returns the first Destination attribute whose CurrentValue equals its DefaultValue and
        /// records its GroupID, name and IsReadOnly.
        /// </summary>
        private bool CheckForWave3FreeSlot()
        {

            string DefaultValue = null, CurrentValue = null, IsReadOnly = null;
            string Name = null, slotGroupID = null;
            // Documents are checked in enumeration order, and the first free one ends the search.
            foreach (XmlDocument response in Wave3Attributes)
            {
                XmlNodeList xmlNodeList = response.FirstChild.ChildNodes;   
                foreach (XmlNode node in xmlNodeList)
                {
                    if ((node.LocalName == "AttributeName"))
                    {       
                        Name = node.InnerText;
                    }
                    else if (node.LocalName == "CurrentValue")
                    {                        
                            CurrentValue = node.InnerText;
                    }
                    else if (node.LocalName == "DefaultValue")
                    {
                        DefaultValue = node.InnerText;
                    }
                    else if (node.LocalName == "GroupID" )
                    {
                        slotGroupID = node.InnerText;
                    }
                    else if (node.LocalName == "IsReadOnly" )
                    {
                        IsReadOnly = node.InnerText;
                    }
                }
                // Nothing is chosen while either value is still unread.
                if (CurrentValue != null && DefaultValue != null)
                {
                    if (CurrentValue == DefaultValue)
                    {
                        this.SlotGroupID = slotGroupID;
                        this.AttributeName = Name;
                        this.isReadOnly = IsReadOnly;                        
                        return true;
                    }
                }
            }
            return false;
        }
       /// <summary>
       /// Two steps, each an ApplyAttributes call followed by tracking the job it starts. Step one
       /// writes the address into the chosen slot. Step two sets the slot's State attribute to
       /// Enabled. "UpdatedSuccess" is returned only when both steps succeed.
       /// </summary>
       private string UpdateTrapDestination(string TrapAddress, IWSManSession session)
        {
            // Uses the flag recorded by the free-slot check. Only the exact lowercase text true
            // blocks the write.
            if (this.isReadOnly == "true")
                return "FieldIsReadOnly";
            string xpath = string.Empty;
            bool jobflag = false;
            string JID = string.Empty;
            string err = null;
            bool updateSuccess = false;
            bool enableSuccess = false;
            try
            {
                // Resource URI of the card service instance, selected by SystemCreationClassName,
                // CreationClassName, SystemName and Name. Both ApplyAttributes calls target it.
                string tagetResourceURI = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/root/dcim/" +
                   WSMANClasses.iDRACCardService + "?SystemCreationClassName=DCIM_ComputerSystem" +
                   "+CreationClassName=" + WSMANClasses.iDRACCardService + "+SystemName=DCIM:ComputerSystem" +
                   "+Name=DCIM:iDRACCardService";


                // Builds the ApplyAttributes input, which names the attribute as GroupID#Name.
                // Example: SlotGroupID "G.2" and AttributeName "Destination" give the attribute
                // name G.2#Destination, with the trap address as its value.
                string iDRACDestinationInput = "<p:" + WSMethods.ApplyAttributes + "_INPUT xmlns:p='http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/root/dcim/" +
                                    WSMANClasses.iDRACCardService + "'>" +
                                    "<p:Target>iDRAC.Embedded.1</p:Target>" +
                                     "<p:AttributeName>" + this.SlotGroupID + '#' + this.AttributeName +
                                    "</p:AttributeName>" +
                                    "<p:AttributeValue>" + TrapAddress +
                                    "</p:AttributeValue></p:" + WSMethods.ApplyAttributes + "_INPUT>";


                // invoke returns null when the reply is empty or anything throws. A null document
                // leaves updateSuccess false, and the method ends in "UpdateFailure" below.
                XmlDocument responseDoc = invoke(session, tagetResourceURI, WSMethods.ApplyAttributes, iDRACDestinationInput);
                //// Handling the retrun code

                if ((responseDoc != null) && (responseDoc.HasChildNodes))
                {
                    TrapConfiguration.getDefinedNamespace(responseDoc.FirstChild);
                    // The XPath prefix comes from the response itself and falls back to //n1:. The
                    // namespace manager maps prefixes from the response's own xmlns declarations.
                    xpath = GetXpathPrefix(responseDoc);
                    XmlNode returnValueNode = responseDoc.SelectSingleNode(xpath + "ReturnValue", CreateNsMgr(responseDoc.FirstChild));
                    XmlNodeList selectorSet = null;
                    // A return value of 0 means the change was applied at once, and only 4096 leads to
                    // job tracking. A missing ReturnValue node counts as a failure.
                    if ((returnValueNode != null) && (returnValueNode.InnerText.CompareTo("0") == 0))
                    {
                        updateSuccess = true;
                    }
                    else if (returnValueNode != null && returnValueNode.InnerText.CompareTo("4096") == 0)
                    {
                        // The job ID is read from each selector whose attribute value is
                        // InstanceID. If several qualify, each is tracked in turn, and any success
                        // sets updateSuccess.
                        selectorSet = responseDoc.GetElementsByTagName("wsman:Selector");

                        foreach (XmlNode node in selectorSet)
                        {
                            bool IsSelectorInstanceId = false;
                            foreach (XmlAttribute attr in node.Attributes)
                            {
                                if (attr.Value == "InstanceID")
                                {
                                    IsSelectorInstanceId = true;
                                    break;
                                }
                            }

                            if (IsSelectorInstanceId)
                            {
                                JID = node.InnerText;

                                // Need to Track the Job ID to confirm the configuration succeeds or fails
                                jobflag = TrackiDRACApplyJob(JID, session);

                                if (jobflag)
                                {
                                    updateSuccess = true;
                                }
                            }
                        }
                    }
                }

                // Prefix of the slot's State InstanceID, built from the group chosen by the
                // free-slot check. It ends in # so that only that group matches.
                string stateInstancePrefix = "iDRAC.Embedded.1#"+ this.SlotGroupID+"#";
              
                // Sent only when the address was written and the slot's State attribute was found.
                if (!updateSuccess || !GetIDracSlotStateObject(stateInstancePrefix))
                    return "UpdateFailure";
                // Same request shape as the write, but it uses the State attribute's own group and
                // name and the value Enabled.
                string enableStateInput =
                "<p:" + WSMethods.ApplyAttributes + "_INPUT xmlns:p='http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/root/dcim/" +
                WSMANClasses.iDRACCardService + "'>" +
                "<p:Target>iDRAC.Embedded.1</p:Target>" +
                "<p:AttributeName>" + attrGroupID + '#'+ attrName +
                "</p:AttributeName>" +
                "<p:AttributeValue>Enabled" +
                "</p:AttributeValue></p:" + WSMethods.ApplyAttributes + "_INPUT>";


                // The second reply is checked the same way, and its job is tracked separately
                // through the same selector scan.
                XmlDocument enableResponseDoc = invoke(session, tagetResourceURI, WSMethods.ApplyAttributes, enableStateInput);
                //// Handling the retrun code

                if ((enableResponseDoc != null) && (enableResponseDoc.HasChildNodes))
                {
                    TrapConfiguration.getDefinedNamespace(enableResponseDoc.FirstChild);
                    xpath = GetXpathPrefix(enableResponseDoc);
                    XmlNode returnValueNode = enableResponseDoc.SelectSingleNode(xpath + "ReturnValue", CreateNsMgr(enableResponseDoc.FirstChild));
                    XmlNodeList selectorSet = null;
                    if ((returnValueNode != null) && (returnValueNode.InnerText.CompareTo("0") == 0))
                    {
                        enableSuccess = true;
                    }
                    else if (returnValueNode != null && returnValueNode.InnerText.CompareTo("4096") == 0)
                    {
                        selectorSet = enableResponseDoc.GetElementsByTagName("wsman:Selector");

                        foreach (XmlNode node in selectorSet)
                        {
                            bool IsSelectorInstanceId = false;
                            foreach (XmlAttribute attr in node.Attributes)
                            {
                                if (attr.Value == "InstanceID")
                                {
                                    IsSelectorInstanceId = true;
                                    break;
                                }
                            }

                            if (IsSelectorInstanceId)
                            {
                                JID = node.InnerText;

                                // Need to Track the Job ID to confirm the configuration succeeds or fails
                                jobflag = TrackiDRACApplyJob(JID, session);

                                if (jobflag)
                                {
                                    enableSuccess = true;
                                }
                            }
                        }
                    }
                }
                // Both steps must succeed.
                if (updateSuccess == true)
                {
                    if(enableSuccess == true)
                    {
                        return "UpdatedSuccess";
                    }
                }
                return "UpdateFailure";
            }
            catch (COMException)
            {
                // An exception in either step makes the error text the method's result.
                // ConfigureTrapDestination returns that text unchanged.
                err = "Service is unable to connect to the Destination machine. Please check the requested service is running in Destination machine";
            }
            catch (TimeoutException)
            {
                err = "Service is unable to connect. Please check whetther particular device is available in Destination machine";
            }
            catch (Exception e)
            {
                err = e.Message;
            }
            return err;
        }
        /// <summary>
        /// Calls the named method on the resource with the XML input and parses the reply. Returns
        /// null for a null or empty reply and for any exception, including a reply that is not
        /// well-formed XML, so callers test one failure value.
        /// </summary>
        protected XmlDocument invoke(IWSManSession oSession, string sTargetObjectURI, string sMethodName, string sInputParameters)
        {
            string result = string.Empty;
            XmlDocument document = new XmlDocument();

            try
            {
                result = oSession.Invoke(sMethodName, sTargetObjectURI, sInputParameters, 0);

                // An empty reply counts as a failure and gives null rather than an empty document.
                if (string.IsNullOrEmpty(result))
                {
                    return null;
                }
                document.LoadXml(result);
            }
            catch (Exception)
            {
                document = null;
            }
            return document;
        }
        /// <summary>
        /// Returns the prefix of oNode's first child. Example: a first child s:Header gives "s". An
        /// unprefixed child gives an empty string. A null or childless node gives null.
        /// </summary>
        public static string getDefinedNamespace(XmlNode oNode)
        {
            string returnValue = string.Empty;
            if ((oNode != null) && (oNode.HasChildNodes))
            {
                try
                {
                    if (oNode.FirstChild != null)
                    {
                        returnValue = oNode.FirstChild.Prefix;
                    }
                    else
                        return null;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
                return null;

            return returnValue;
        }
        /// <summary>
        /// Builds the start of the XPath from the root's first child. Example: prefix "s" gives
        /// "//s:", so the lookup becomes //s:ReturnValue. A null or empty prefix gives "//n1:", the
        /// same text as WSMANConsts.defaultPrefix.
        /// </summary>
        protected static string GetXpathPrefix(XmlDocument oDocument)
        {
            // Constructing the XPath expression for the ReturnValue node
            string strPrefix = getDefinedNamespace(oDocument.FirstChild);
            string strXPath;
            if (!string.IsNullOrEmpty(strPrefix))
                strXPath = "//" + strPrefix + ":";
            else
                strXPath = "//n1:";

            return strXPath;
        }
        /// <summary>
        /// Builds a namespace manager over the document's name table. Returns null for a null or
        /// childless node, and on any exception, including a node whose first child has no
        /// attributes collection.
        /// </summary>
        public static XmlNamespaceManager CreateNsMgr(XmlNode oNode)
        {
            XmlNamespaceManager mgr = null;
            if ((oNode != null) && (oNode.HasChildNodes))
            {
                try
                {
                    mgr = new XmlNamespaceManager(oNode.OwnerDocument.NameTable);

                    if (mgr != null)
                    {
                        // The wsman and wsa prefixes are always registered, even when the reply
                        // does not declare them.
                        mgr.AddNamespace("wsman", WSMANConsts.NameSpaceWSMan);
                        mgr.AddNamespace("wsa", WSMANConsts.AddressingWSMan);

                        foreach (XmlAttribute attr in oNode.Attributes)
                        {
                            // Only attributes of the form xmlns:p are added, under the prefix p. A
                            // default xmlns declaration has an empty prefix and is skipped.
                            if (attr.Prefix == "xmlns")
                                mgr.AddNamespace(attr.LocalName, attr.Value);
                        }

                        // To take care of DCIM Classes !!
                        foreach (XmlAttribute attr in oNode.FirstChild.Attributes)
                        {
                            if (attr.Prefix == "xmlns")
                                mgr.AddNamespace(attr.LocalName, attr.Value);
                        }

                        return mgr;
                    }
                    else
                        return null;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
                return null;

        }

        /// <summary>
        /// Polls the job up to 60 times, waiting 5 seconds after each unfinished reading, so about
        /// 300 seconds at most plus query time. Success needs a status containing completed without
        /// error and a percent of exactly 100. A status containing failed or error returns false at
        /// once. Example: "Completed#100" gives true, "Completed with Errors#100" gives false, and
        /// "Running#40" polls again.
        /// </summary>
        private Boolean TrackiDRACApplyJob(string lcJobID,IWSManSession session)
        {
            int retryCnt = 0;
            string jobStatusMessage = null;
            string[] stopStatusList = null;
            int maxretry = 60;
            Boolean success;
            try
            {
                while (retryCnt < maxretry)
                {
                    jobStatusMessage = QueryJobStatusUsingJobID(lcJobID, session);

                    if (jobStatusMessage != null)
                    {
                        // QueryJobStatusUsingJobID always puts # between the status and the
                        // percent, so index 1 exists.
                        stopStatusList = jobStatusMessage.Split('#');

                        if ((stopStatusList[0].ToLower().Contains("completed") && !stopStatusList[0].ToLower().Contains("error")) &&
                             string.Compare(stopStatusList[1], "100") == 0)
                        {
                            success = true;
                            return success;
                        }
                        else if (stopStatusList[0].ToLower().Contains("failed") || stopStatusList[0].ToLower().Contains("error"))
                        {
                            success = false;
                            return success;
                        }
                    }
                    retryCnt = retryCnt + 1;
                    System.Threading.Thread.Sleep(5000); // check job status for every 5 seconds
                }
                // After the last poll, the most recent non-null reading decides. If every query
                // returned null, stopStatusList is null, and the resulting exception gives false.
                if (stopStatusList[0].ToLower().Contains("completed"))
                {
                    success = true;
                }
                else
                {

                    success = false;
                }
            }
            catch (Exception)
            {
                success = false;
            }
            return success;
        }
        /// <summary>
        /// Reads the job by InstanceID and returns "JobStatus#PercentComplete", for example
        /// "Completed#100". Only direct children of the root element are searched. A missing value
        /// leaves an empty part, for example "Completed#". An empty reply or any exception returns
        /// null.
        /// </summary>
        public string QueryJobStatusUsingJobID(string jobID, IWSManSession objSession)
        {
            string jobStatus = null;
            string PercentCompleteStr = null;
            try
            {

                // The URI selects the job by InstanceID and adds the CIM namespace root/dcim as a
                // __cimnamespace selector.
                string targetURI = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/DCIM_LifecycleJob?" +
                                     "InstanceID=" + jobID + "+__cimnamespace=root/dcim";

                string oResponse = objSession.Get(targetURI, 0);

                XmlDocument objXmlDocument = new XmlDocument();
                // An empty reply returns null, which the polling loop treats as an unfinished
                // reading.
                if (!string.IsNullOrEmpty(oResponse))
                {
                    var stringReader = new StringReader(oResponse);
                    objXmlDocument.Load(stringReader);

                    var reponse = objXmlDocument.DocumentElement.ChildNodes;
                    foreach (XmlNode node in reponse)
                    {

                        if (node.LocalName == "JobStatus")
                        {
                            jobStatus = node.InnerText;
                        }
                        if (node.LocalName == "PercentComplete")
                        {
                            PercentCompleteStr = node.InnerText;
                        }

                    }
                }
                else
                    return null;
            }
            catch (Exception)
            {
                return null;
            }
            //Return Job Status &  Percent Status
            return jobStatus + "#" + PercentCompleteStr;
        }    
        /// <summary>
        /// Class name constants. iDRACCardService forms the resource URI and the input namespace of
        /// both ApplyAttributes requests.
        /// </summary>
        public class WSMANClasses
        {
            public const string SoftwareInventory = "DCIM_SoftwareIdentity";
            public const string SoftwareInstallService = "DCIM_SoftwareInstallationService";
            public const string SystemView = "DCIM_SystemView";
            public const string DCIMJobService = "DCIM_LifecycleJob";
            public const string RaidControllerView = "DCIM_ControllerView";
            public const string RaidVDView = "DCIM_VirtualDiskView";
            public const string RaidPDView = "DCIM_PhysicalDiskView";
            public const string BiosEnumeration = "DCIM_BIOSEnumeration";
            public const string BootSourceSetting = "DCIM_BootSourceSetting";
            public const string BootConfigSetting = "DCIM_BootConfigSetting";
            public const string BiosString = "DCIM_BIOSString";
            public const string BiosInteger = "DCIM_BIOSInteger";
            public const string BiosService = "DCIM_BIOSService";
            public const string LifecycleJobClassname = "DCIM_LifecycleJob";
            public const string RaidService = "DCIM_RAIDService";
            public const string PowerSupplyView = "DCIM_PowerSupplyView";
            public const string FanView = "DCIM_FanView";
            public const string MemoryView = "DCIM_MemoryView";
            public const string CPUView = "DCIM_CPUView";
            public const string iDRACCardView = "DCIM_iDRACCardView";
            public const string PCIDeviceView = "DCIM_PCIDeviceView";
            public const string VideoView = "DCIM_VideoView";
            public const string VFlashView = "DCIM_VFlashView";
            public const string NICView = "DCIM_NICView";
            public const string ControllerView = "DCIM_ControllerView";
            public const string BIOSEnumeration = "DCIM_BIOSEnumeration";
            public const string EnclosureView = "DCIM_EnclosureView";
            public const string PowerManagementService = "DCIM_CSPowerManagementService";
            public const string NICService = "DCIM_NICService";
            public const string DCIMJobServiceClass = "DCIM_JobService";
            public const string DCIMOSDConcretejob = "DCIM_OSDConcretejob";
            public const string LCEnumClass = "DCIM_LCEnumeration";
            public const string RegisteredProfile = "CIM_RegisteredProfile";
            public const string NICEnumeration = "DCIM_NICEnumeration";
            public const string NICInteger = "DCIM_NICInteger";
            public const string NICString = "DCIM_NICString";
            public const string iDRACCardString = "DCIM_iDRACCardString";
            public const string iDRACCardEnumeration = "DCIM_iDRACCardEnumeration";
            public const string iDRACCardInteger = "DCIM_iDRACCardInteger";
            public const string iDRACCardService = "DCIM_iDRACCardService";
        }

        /// <summary>
        /// Shared constants. CreateNsMgr registers NameSpaceWSMan and AddressingWSMan as the wsman
        /// and wsa prefixes. baseuri and IsSimulatedSetup are static fields rather than constants,
        /// so they can be changed at run time and every user of the class sees the change.
        /// </summary>
        public static class WSMANConsts
        {
            public static string baseuri = "http://schemas.dmtf.org/wbem/wscim/1/cim-schema/2/";
            public const string defaultPrefix = "//n1:";
            public const string osdsvcdellbaseuri = "http://schemas.torritix.com/wbem/wscim/1/cim-schema/2/";
            public const string NameSpaceWSMan = "http://schemas.dmtf.org/wbem/wsman/1/wsman.xsd";
            public const string AddressingWSMan = "http://schemas.xmlsoap.org/ws/2004/08/addressing";
            public const string osdsvcclassname = "DCIM_OSDeploymentService";
            public const string osdsvcnamespace = "root/dcim/";
            public const string unpackinterval = "000000180000:000000:000";
            public const string vflashexposeduration = "00000000180000.000000:000";
            public const string idracsubnetclass = "DCIM_IPProtocolEndpoint";
            public const string idracsubnetclassnmsp = "root/dcim/";
            public const string idracmacidclass = "DCIM_EthernetPort";
            public const string idracmacidclassnmsp = "root/dcim/";
            public const string idracacctclass = "CIM_Account";
            public const string idracacctclassnmsp = "root/dcim/";
            public const string hostsvctagclass = "CIM_ComputerSystem";
            public const string hostsvctagclassnmsp = "root/dcim/";
            public const ushort timeInterval = 7000;
            public const string JobArray = "JobArray";
            public const string StartTimeInterval = "StartTimeInterval";
            public const string TIME_NOW = "TIME_NOW";
            public const string UntilTime = "UntilTime";
            public const string JobExpiryDate = "JobExpiryDate";
            public const string RebootJobType = "RebootJobType";
            public const string Downloaded = "Downloaded";
            public const string Completed = "Completed";
            public const string JID_CLEARAll = "JID_CLEARAll";
            public const string Pending = "Pending";
            public const ushort noOfDays = 2;
            public const string yyyyMMddhhmmss = "yyyyMMddhhmmss";
            public const string JobID = "JobID";
            public const string lcServiceClass = "DCIM_LCService";
            public const int maxRetry = 15;
            public const string IPAddress = "IPAddress";
            public const string Username = "Username";
            public const string Password = "Password";
            public const string ShareName = "ShareName";
            public const string ShareType = "ShareType";
            public const string FileName = "FileName";
            public const string Workgroup = "Workgroup";
            public const string biosBootSqInstanceId = "IPL";
            public const string hddBootSqInstanceId = "BCV";
            public const string CIM_NAMESPACE = "__cimnamespace=root/interop";

            public const string Generation11MonolithiciDRACComponentID = "20137";
            public const string Generation11ModulariDRACComponentID = "15051";
            public const string Generation11USCComponentID = "18980";
            public const string Generation12iDRACComponentID = "25227";
            public const string Generation12USCComponentID = "28897";

            public const string winRMConfigNamespace = "winrm/config";
            public const string BIOSAndBootManagement = "BIOS and Boot Management";
            public const string SimpleRAID = "Simple RAID";
            public static bool IsSimulatedSetup = false;

        }

        /// <summary>
        /// Method name constants passed to IWSManSession.Invoke. ApplyAttributes names both the
        /// method and the root element of its input, ApplyAttributes_INPUT.
        /// </summary>
        public class WSMethods
        {
            #region OSD Webservice Methods
            public const string driverpackmethod = "GetDriverPackInfo";
            public const string hostmacmethod = "GetHostMACInfo";
            public const string bootremoteisomethod = "BootToNetworkISO";
            public const string unpackattachmethod = "UnpackAndAttach";
            public const string detachisomethod = "DetachISOImage";
            public const string detachdrvmethod = "DetachDrivers";
            public const string detachvflashisomethod = "DetachISOFromVFlash";
            public const string deletevflashisomethod = "DeleteISOFromVFlash";
            public const string downloadvflashisomethod = "DownloadISOToVFlash";
            public const string bootvflashisomethod = "BootToISOFromVFlash";
            #endregion

            #region LifeCycle Webservice Methods
            public const string assignSpare = "AssignSpare";            
            public const string resetConfig = "ResetConfig";
            public const string clearForeignConfig = "ClearForeignConfig";
            public const string deleteVirtualDisk = "DeleteVirtualDisk";
            public const string createVirtualDisk = "CreateVirtualDisk";
            public const string getDHSDisks = "GetDHSDisks";
            public const string getRAIDLevels = "GetRAIDLevels";
            public const string getAvailableDisks = "GetAvailableDisks";
            public const string checkVDValues = "CheckVDValues";
            public const string setControllerKey = "SetControllerKey";
            public const string lockVirtualDisk = "LockVirtualDisk";
            public const string deletePendingConfiguration = "DeletePendingConfiguration";
            public const string createTargetedConfigJob = "CreateTargetedConfigJob";
            public const string exportLCLogMethod = "ExportLCLog";
            public const string GetRSStatus = "GetRSStatus";
            public const string GetRemoteServicesAPIStatus = "GetRemoteServicesAPIStatus";
            public const string ApplyAttributes = "ApplyAttributes";
            public const string RequestStateChange = "RequestStateChange";
            public const string FirmWareupdateMethod = "InstallFromURI";
            public const string CreatRebootMethod = "CreateRebootJob";
            public const string SetupJobQueue = "SetupJobQueue";
            public const string SetAttributes = "SetAttributes";
            public const string SetAttribute = "SetAttribute";
            public const string ChangeBootOrderByInstanceID = "ChangeBootOrderByInstanceID";
            public const string CreatTargetRebootMethod = "CreateTargetedConfigJob";
            public const string DeleteJobQueue = "DeleteJobQueue";
            public const string BackupImage = "BackupImage";
            public const string RestoreImage = "RestoreImage";
            public const string CreateConfigJobMethod = "CreateConfigJob";
            #endregion

        }

    }
}
