/*
 * Holds the filter lists for sectors, resource types, countries and states, each entry with an
 * IsSelected flag. The MasterData constructors build a fresh list of new Sector objects from
 * another MasterData or from a SetAlertData. Because of that, toggling selection on the copy never
 * changes the source entries. Only Sectors is copied; KeyWord and ResourceTypes stay null in every
 * copy.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Xamarin.Forms;

namespace GarviRo.Models
{
    public class Sector
    {
        public string SectorId { get; set; }
        public string SectorName { get; set; }
        public bool IsSelected { get; set; }
        /// <summary>
        /// Maps selection to a row colour: White when not selected and Gray when selected.
        /// </summary>
        public Color BackGroundColor { get { if (!IsSelected)return Color.White; return Color.Gray; } }
    }
    public class MasterData
    {
        public string KeyWord { get; set; }
        public List<Sector> Sectors { get; set; }
        public List<ResourceType> ResourceTypes { get; set; }
        /// <summary>
        /// Copies each sector together with its selection state. If the source has no Sectors, this
        /// Sectors stays null. A null master throws.
        /// </summary>
        public MasterData(MasterData master)
        {
            if (master.Sectors != null)
            {
                Sectors = new List<Sector>();
                foreach (Sector _sector in master.Sectors)
                {
                    Sectors.Add(new Sector { SectorId = _sector.SectorId, SectorName = _sector.SectorName, IsSelected = _sector.IsSelected });
                }
            }
        }
        /// <summary>
        /// Makes the same copy, but IsSelected is left false for every sector. The bool argument's
        /// value is never read, so passing false behaves the same as passing true.
        /// </summary>
        public MasterData(MasterData master, bool WithoutSelection)
        {
            if (master.Sectors != null)
            {
                Sectors = new List<Sector>();
                foreach (Sector _sector in master.Sectors)
                {
                    Sectors.Add(new Sector { SectorId = _sector.SectorId, SectorName = _sector.SectorName });
                }
            }
        }
        /// <summary>
        /// Leaves every list null.
        /// </summary>
        public MasterData() : base() { }

        /// <summary>
        /// Unlike the MasterData overloads, this one accepts a null source and returns an object
        /// with null Sectors. Countries, States and IsUnsubscribed are not copied.
        /// </summary>
        public MasterData(SetAlertData master)
        {
            if (master == null)
                return;

            if (master.Sectors != null)
            {
                Sectors = new List<Sector>();
                foreach (Sector _sector in master.Sectors)
                {
                    Sectors.Add(new Sector { SectorId = _sector.SectorId, SectorName = _sector.SectorName, IsSelected = _sector.IsSelected });
                }
            }
        }
    }
    public class SendMailResponse
    {
        public string Status { get; set; }
        public string Message { get; set; }
    }
    public class ResourceType
    {
        public string KMResourceTypeId { get; set; }
        public string KMResourceType { get; set; }
        public bool IsSelected { get; set; }
    }
    public class Country
    {
        public string CountryId { get; set; }
        public string CountryName { get; set; }
        public bool IsSelected { get; set; }
        public string ISDCode { get; set; }
    }
    public class State
    {
        public string StateId { get; set; }
        public string StateName { get; set; }
        public bool IsSelected { get; set; }

    }
    public class SetAlertData
    {
        public List<Sector> Sectors { get; set; }
        public List<Country> Countries { get; set; }
        public List<State> States { get; set; }
        public bool IsUnsubscribed { get; set; }
    }

}
