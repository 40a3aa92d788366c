namespace Photooptimizer.classes
{
    /// <summary>
    /// Implementers are notified of the dropdown entry the user acted on, passed as a
    /// TreeViewItemEx.
    /// </summary>
    public interface IBreadcrumbItemSelected
    {
        // Summary:
        //     Metoda do wywołania po wyborze elementu listy rozwijanej.
        //
        // Parameters:
        //   item:
        //     Element listy rozwijanej po którym wykonana została akcja.
        void onTreenodeSelected(TreeViewItemEx item);
    }
}
