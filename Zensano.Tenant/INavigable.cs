/*
 * Describes a navigation bar's content. It has a brand icon file with a width and height. On the
 * left it can show an icon or text, and on the right text, each with its own click handler and
 * colour.
 */
using System;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public interface INavigable
    {
        string BrandIconFileName { get; }

        int BrandIconHeight { get; }

        int BrandIconWidth { get; }

        string LeftIcon { get; }

        EventHandler LeftIconClick { get; }

        Color LeftIconColor { get; }

        string LeftText { get; }

        EventHandler LeftTextClick { get; }

        Color LeftTextColor { get; }

        string RightText { get; }

        EventHandler RightTextClick { get; }

        Color RightTextColor { get; }
    }
}
