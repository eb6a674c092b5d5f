/*
 * Declares three int-backed values, Card, Entry and Page, numbered from zero.
 */
namespace DFScan {
    internal enum Arrangement : int {
        Card = 0,
        Entry = 1,
        Page = 2,
    }
}
