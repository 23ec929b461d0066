
	// The document map: a click on an entry that has entries below it shows or hides them.
	function arTocToggle(link) {
		var list = link.parentNode.getElementsByTagName("ul")[0];
		if (!list) return;
		var open = list.style.display != "none";
		list.style.display = open ? "none" : "";
		link.style.backgroundImage = "url('" + (open ? "<%plusImage%>" : "<%minusImage%>") + "')";
	}
	window.onload = function () {
		var links = document.getElementById("toc").getElementsByTagName("a");
		for (var i = 0; i < links.length; i++) {
			if (links[i].className != "parent") continue;
			links[i].style.backgroundImage = "url('<%minusImage%>')";
			links[i].onclick = function () { arTocToggle(this); };
		}
	};
