// 每个页面共用: 把 App 传来的内容显示在 #msg
function cuiShow(name, value) {
    var div = document.createElement('div');
    div.textContent = name + ': ' + value;
    document.getElementById('msg').appendChild(div);
}
