/*
 * Interface whose Toggle takes an on flag and a Toggler, returning bool.
 */
namespace NorneFen {
public interface IToggleController {
	bool Toggle(bool on, Toggler toggler);
}
}
