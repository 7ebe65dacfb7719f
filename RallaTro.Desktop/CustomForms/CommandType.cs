/*
 * Numbers seven command kinds, from Disarm at zero to Details at six.
 */
using System.Data;
using System.Windows.Forms;

using RallaTro.Desktop.classes;
namespace RallaTro.Desktop.CustomForms
{
    enum CommandType
    {
        Disarm = 0,
        Inst = 1,
        Stay = 2,
        Full = 3,
        Bypass = 4,
        General = 5,
        Details = 6,
    };
}
