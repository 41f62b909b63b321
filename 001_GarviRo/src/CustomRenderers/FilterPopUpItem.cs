namespace GarviRo.CustomRenderers
{
    /// <summary>
    /// One entry of a filter pop-up list (a country or a sector): the id it filters by and the
    /// name it shows. Each model maps them from its own fields.
    /// </summary>
    public abstract class FilterPopUpItem
    {
        public abstract int Id { get; }
        public abstract string Name { get; }
    }
}
