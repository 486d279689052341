/*
 * Gives a list of HandyControl Behavior objects its own non-generic type.
 */
using System.Collections.Generic;
using HandyControl.Interactivity;

namespace PDFConverter.Controls
{
    public class Behaviors : List<Behavior>
    {

    }
}
