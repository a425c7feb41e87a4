/*
 * A content control that defines nothing itself. It only keys its default style to its own type,
 * so that style's template supplies the whole look.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using ContentControl=System.Windows.Controls.ContentControl;

namespace Obrotro.Console.Chrome
{ 
   public class ProgressBarTrackChrome : ContentControl
   {
      static ProgressBarTrackChrome() 
      {
         FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgressBarTrackChrome),
         new FrameworkPropertyMetadata(typeof(ProgressBarTrackChrome)));
      }
   }
}
