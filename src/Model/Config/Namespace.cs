namespace BmsApplication.Model.Config
{
    // Imported by the services; holds no types of its own.
}
