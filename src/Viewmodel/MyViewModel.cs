/*
 * Empty view model with no state or members beyond a parameterless constructor.
 */
namespace PeldeLio.Viewmodel;

public class MyViewModel
{
    public MyViewModel() 
    {

    }
}
