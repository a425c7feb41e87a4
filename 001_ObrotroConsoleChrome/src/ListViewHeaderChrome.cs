/*
 * Adds a sort state and a divider flag to the shared button chrome. A header template can then
 * draw sort and divider visuals alongside the pressed, hover, focus and selection states that the
 * base class tracks.
 */
using System;
using System.Windows;

namespace Obrotro.Console.Chrome
{
   /// <summary>
   /// A control that handles rendering a particular state of ListViewHeaders
   /// </summary>
   public class ListViewHeaderChrome : ButtonChromeBase
   {

       /// <summary>
       /// Neither property registers a change callback, so changing one does not run UpdateStates
       /// again. The template must react through bindings or triggers instead.
       /// </summary>
       public static readonly DependencyProperty RenderSortStateProperty;
       public static readonly DependencyProperty RenderDividerProperty;

      static ListViewHeaderChrome()
        {
            // New headers start in the Unsorted state until a caller sets another SortState.
            RenderSortStateProperty = DependencyProperty.Register("RenderSortState",
                typeof(SortState),
                typeof(ListViewHeaderChrome),
                new UIPropertyMetadata(Obrotro.Console.Chrome.SortState.Unsorted));

            // The divider flag defaults to true, so headers show it unless it is turned off.
            RenderDividerProperty = DependencyProperty.Register("RenderDivider",
                typeof(bool),
                typeof(ListViewHeaderChrome),
                new UIPropertyMetadata(true));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ListViewHeaderChrome), new FrameworkPropertyMetadata(typeof(ListViewHeaderChrome)));
        }

      /// <summary>
      /// The current sort state to render
      /// </summary>
      public SortState RenderSortState
      {
          get { return (SortState)GetValue(RenderSortStateProperty); }
          set { SetValue(RenderSortStateProperty, value); }
      }

      public bool RenderDivider
      {
         get { return (bool)GetValue(RenderDividerProperty); }
         set { SetValue(RenderDividerProperty, value); }
      }
   }
}
