/*
 * Chooses a cell layout for each list item from the post type of a PostDataModel, so image, text
 * and combined posts each render with their own cell.
 */
using GarviRo.LiveWall.Model;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GarviRo.LiveWall
{
    class MyDataTemplateSelector : DataTemplateSelector
    {
        readonly DataTemplate imageCell;
        readonly DataTemplate textCell;
        readonly DataTemplate imageAndtextCell;
        /// <summary>
        /// The three templates are built once here and returned for every matching item, so no
        /// template is created per row.
        /// </summary>
        public MyDataTemplateSelector()
        {
            imageCell = new DataTemplate(typeof(CustomCells.ImageCell));
            textCell = new DataTemplate(typeof(CustomCells.OnlyTextCell));
            imageAndtextCell = new DataTemplate(typeof(CustomCells.ImageAndTextCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var vm = item as PostDataModel;
            // Items that are not a PostDataModel get no template.
            if (vm == null)
                return null;
            
            switch (vm.Post_Type)
            {
                case PostDataModel.PostType.ImagePost:
                    return imageCell;
                case PostDataModel.PostType.TextPost:
                    return textCell;
                case PostDataModel.PostType.ImageAndText:
                    return imageAndtextCell;
                // Any post type other than the three listed falls back to the text-only cell.
                default:
                    return textCell;
            }
        }
    }
}
