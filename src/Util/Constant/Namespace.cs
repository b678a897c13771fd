namespace BmsApplication.Util.Constant
{
    // Imported by the services; holds no types of its own.
}
