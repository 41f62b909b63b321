namespace GarviRo.ProjectProposals.Models
{
    /// <summary>
    /// A sector a proposal can be tagged with. IsSelected comes from BaseModel and raises
    /// PropertyChanged, so the pop-up's check box follows a toggle.
    /// </summary>
    public class Sector : BaseModel
    {
        public string Name { get; set; }
    }
}
