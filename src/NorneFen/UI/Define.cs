/// <summary>
/// ユニット毎もしくはエディター毎に固有のデフォルト値など
/// </summary>
namespace NorneFen.UI {
}
